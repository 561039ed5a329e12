/*
 * Shows a "count/max" progress text; each setter stores its value and rebuilds the whole text from
 * both fields, so they can be called in any order.
 */
using UnityEngine;

public class ChangeLabel : MonoBehaviour
{
    private int mobCount = 0;
    private int maxMobCount = 0;

    void Start()
    {
        // Start blanks the text, so nothing shows until a setter runs; e.g. UpdateMaxMobCount(10)
        // then UpdateMobCount(3) shows "3/10".
        this.guiText.text = string.Empty;
        mobCount = 0;
        maxMobCount = 0;
    }

    public void UpdateMaxMobCount(int num)
    {
        this.maxMobCount = num;

        this.guiText.text = mobCount + "/" + maxMobCount;
    }

    public void UpdateMobCount(int num)
    {
        this.mobCount = num;

        this.guiText.text = mobCount + "/" + maxMobCount;
    }
}
