/*
 * Animates decorative lamps for the slot. Flash groups cycle their sprites through a list of color
 * names, and move groups do the same while also stepping each sprite sideways and wrapping across
 * a fixed span. The slot starts a group with an interval and colors through the Play methods and
 * hides groups through the Stop methods. Update advances every group that has colors, one step per
 * elapsed interval.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GachaPage_SlotLight : MonoBehaviour
{
    /// <summary>
    /// Shared state of one lamp group: the inspector supplies the sprites, while the color list,
    /// its cursor, the interval and the elapsed time are set at runtime. An empty color list means
    /// the group is stopped.
    /// </summary>
    [System.Serializable]
    class LightBase
    {
        [NonSerialized]
        public float time;
        [NonSerialized]
        public int colorEffectIndex;
        [NonSerialized]
        public float interval;
        public List<UISprite> lightSprite = new List<UISprite>();
        [NonSerialized]
        public List<GachaSlotLightColorType> colorEffectList = new List<GachaSlotLightColorType>();
    }

    [System.Serializable]
    class FlashLightGroup : LightBase
    {

    }
    [SerializeField]
    List<FlashLightGroup> flashLightGroupList = new List<FlashLightGroup>();

    [System.Serializable]
    class MoveLightGroup : LightBase
    {
        /// <summary>
        /// Horizontal step per tick in pixels; its sign sets both the direction and which end the
        /// lights start from.
        /// </summary>
        public float moveValueX = 104f / 2;
    }
    [SerializeField]
    List<MoveLightGroup> moveLightGroupList = new List<MoveLightGroup>();

    /// <summary>
    /// Restarts a group: it resets the time and cursor, copies the colors and shows every sprite in
    /// the first color, named after the enum value. An empty list leaves the group stopped with its
    /// sprites as they were.
    /// </summary>
    void InitLightEffect(LightBase light, float interval, GachaSlotLightColorType[] colorList)
    {
        light.time = 0;
        light.colorEffectIndex = 0;
        light.interval = interval;
        light.colorEffectList.Clear();

        if (colorList.Length <= 0)
        {
            return;
        }
        light.colorEffectList.AddRange(colorList);

        for (int loop = 0; loop < light.lightSprite.Count; loop++)
        {
            light.lightSprite[loop].spriteName = colorList[0].ToString();
            light.lightSprite[loop].gameObject.SetActive(true);
        }
    }

    public void PlayFlashLightEffect(int groupIndex, float interval, GachaSlotLightColorType[] colorList)
    {
        var light = flashLightGroupList[groupIndex];
        InitLightEffect(light, interval, colorList);
    }

    public void PlayMoveLightEffect(int groupIndex, float interval, GachaSlotLightColorType[] colorList)
    {
        var light = moveLightGroupList[groupIndex];
        InitLightEffect(light, interval, colorList);
    }


    /// <summary>
    /// Clearing the colors stops updates, and the sprites are hidden as well.
    /// </summary>
    void StopLightEffect(LightBase light)
    {
        light.colorEffectList.Clear();
        for (int loop = 0; loop < light.lightSprite.Count; loop++)
        {
            light.lightSprite[loop].gameObject.SetActive(false);
        }
    }

    public void StopFlashLightEffect(int groupIndex)
    {
        StopLightEffect(flashLightGroupList[groupIndex]);
    }

    public void StopFlashLightEffect()
    {
        for (int group = 0; group < flashLightGroupList.Count; group++)
        {
            StopFlashLightEffect(group);
        }
    }


    public void StopMoveLightEffect(int groupIndex)
    {
        StopLightEffect(moveLightGroupList[groupIndex]);
    }

    public void StopMoveLightEffect()
    {
        for (int group = 0; group < moveLightGroupList.Count; group++)
        {
            StopMoveLightEffect(group);
        }
    }

    /// <summary>
    /// Move lights travel between -626 and 632, and a sprite reaching one end reappears at the
    /// other.
    /// </summary>
    readonly float MOVE_LIGHT_START_POSITION = -626f;
    readonly float MOVE_LIGHT_END_POSITION = 316 * 2;

    /// <summary>
    /// Spreads each move group's sprites one step apart from the start end, or from the far end for
    /// negative steps, with sprite 0 farthest in. With 4 sprites and a step of 52 they sit at -418,
    /// -470, -522 and -574.
    /// </summary>
    public void InitMoveLightPosition()
    {
        for (int group = 0; group < moveLightGroupList.Count; group++)
        {
            var lightGroup = moveLightGroupList[group];
            for (int loop = 0; loop < lightGroup.lightSprite.Count; loop++)
            {
                var pos = lightGroup.lightSprite[loop].transform.localPosition;
                if (lightGroup.moveValueX > 0)
                {
                    pos.x = MOVE_LIGHT_START_POSITION + (lightGroup.lightSprite.Count - loop) * lightGroup.moveValueX;
                }
                else
                {
                    pos.x = MOVE_LIGHT_END_POSITION + (lightGroup.lightSprite.Count - loop) * lightGroup.moveValueX;
                }
                lightGroup.lightSprite[loop].transform.localPosition = pos;
            }
        }
    }


    /// <summary>
    /// Returns true on frames where the group ticks. Time beyond the interval carries over, but at
    /// most one tick happens per frame. The current color is applied to all sprites before the
    /// cursor advances and wraps to 0.
    /// </summary>
    bool UpdateLightBase(LightBase light)
    {
        if (light.colorEffectList.Count <= 0)
        {
            return false;
        }
        light.time += Time.deltaTime;
        if (light.time < light.interval)
        {
            return false;
        }
        light.time -= light.interval;

        var colorType = light.colorEffectList[light.colorEffectIndex];
        for (int loop = 0; loop < light.lightSprite.Count; loop++)
        {
            light.lightSprite[loop].spriteName = colorType.ToString();
        }
        light.colorEffectIndex++;
        if (light.colorEffectIndex >= light.colorEffectList.Count)
        {
            light.colorEffectIndex = 0;
        }
        return true;
    }

    void UpdateFlashLight()
    {
        for (int group = 0; group < flashLightGroupList.Count; group++)
        {
            var lightGroup = flashLightGroupList[group];
            UpdateLightBase(lightGroup);
        }
    }

    void UpdateMoveLight()
    {
        for (int group = 0; group < moveLightGroupList.Count; group++)
        {
            var lightGroup = moveLightGroupList[group];
            // Move lights step only on frames where their color ticks; with a step of 52 and an
            // interval of 0.05 s that is about 1040 pixels per second.
            if (!UpdateLightBase(lightGroup))
            {
                continue;
            }

            for (int loop = 0; loop < lightGroup.lightSprite.Count; loop++)
            {
                var pos = lightGroup.lightSprite[loop].transform.localPosition;
                pos.x += lightGroup.moveValueX;

                if (lightGroup.moveValueX > 0)
                {
                    if (pos.x >= MOVE_LIGHT_END_POSITION)
                    {
                        pos.x = MOVE_LIGHT_START_POSITION;
                    }
                }
                else
                {
                    if (pos.x <= MOVE_LIGHT_START_POSITION)
                    {
                        pos.x = MOVE_LIGHT_END_POSITION;
                    }
                }
                lightGroup.lightSprite[loop].transform.localPosition = pos;
            }
        }
    }
    /// <summary>
    /// All lamps start hidden until an effect is played.
    /// </summary>
    void Awake()
    {
        StopFlashLightEffect();
        StopMoveLightEffect();
    }

    void Update()
    {
        UpdateFlashLight();
        UpdateMoveLight();
    }
}
