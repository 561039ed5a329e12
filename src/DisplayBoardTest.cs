using UnityEngine;

public class DisplayBoardTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Loops the attached animation forever; there is no stop path here.
        animation.wrapMode = WrapMode.Loop;
        animation.Play();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
