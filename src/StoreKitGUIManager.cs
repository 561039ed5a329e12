/*
 * Declares a Unity MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

public class StoreKitGUIManager : MonoBehaviour
{
}
