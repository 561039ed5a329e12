// Stand-in for the device's SIM-card query plugin. There is no SIM card here.
using UnityEngine;

public class UnitySimCard
{
	public static bool isUnicomCard()
	{
		Debug.Log("UnitySimCard.isUnicomCard: false, no SIM card here");
		return false;
	}
}
