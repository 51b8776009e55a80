/*
 * Button message component that also holds a scene link and texture name.
 */
using UnityEngine;

public class MenuBannerItemButtonMessage : UIButtonMessage
{
    public string scene_link;
    public string texture_name;
}
