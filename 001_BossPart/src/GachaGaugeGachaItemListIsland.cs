/*
 * Shows or hides the three connector lines drawn around one item island. Each Set method turns one
 * line on, and the two horizontal ones pick the broken sprite when flagged as the first or last
 * line and the plain horizontal sprite otherwise. DisableLine turns all three off.
 */
using UnityEngine;

public class GachaGaugeGachaItemListIsland : GachaGaugeGachaItemIslandBase{
    [SerializeField] private UISprite horizontalLeftLine;
    [SerializeField] private UISprite horizontalRightLine;
    [SerializeField] private UISprite verticalLine;

    public void SetHorizontalLeftLine(bool isFirstLine = false)
    {
        horizontalLeftLine.gameObject.SetActive(true);
        horizontalLeftLine.spriteName = isFirstLine ? "ProgressLine_Broken" : "ProgressLine_Horizontal";
    }

    public void SetHorizontalRightLine(bool isEndLine = false)
    {
        horizontalRightLine.gameObject.SetActive(true);
        horizontalRightLine.spriteName = isEndLine ? "ProgressLine_Broken" : "ProgressLine_Horizontal";
    }

    public void SetVerticalLine()
    {
        verticalLine.gameObject.SetActive(true);
    }

    public void DisableLine()
    {
        verticalLine.gameObject.SetActive(false);
        horizontalLeftLine.gameObject.SetActive(false);
        horizontalRightLine.gameObject.SetActive(false);
    }
}
