/*
 * Draws a number as digit sprites by giving NumberPlate the DigitSprite prefab, a 30 by 40 size
 * and ten sprite names, where the entry at index d is the sprite for digit d.
 */
using UnityEngine;

/// <summary>
/// 支援忍数の値表示
/// </summary>
public class SupportSprite : NumberPlate
{
    public SupportSprite()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }

    public void Init(Vector3 disp_pos, int disp_num)
    {
        string[] tex_path = new string[]{ "support_0", "support_1", "support_2", "support_3", "support_4",
            "support_5", "support_6", "support_7", "support_8", "support_9"
        };

        base.Init(disp_pos, disp_num, "Prefabs/GuildBattle/DigitSprite", tex_path, new Vector2(30f, 40f), true);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }
}
