/*
 * Shows a whole number as a row of digit sprites under the UI's MainPanel and animates the digits
 * in one after another. Awake builds a SpriteBase holder with a UIGrid. A derived class must call
 * Init before Start, because Start reads the number, position, prefab and sprite names from it to
 * create one transparent prefab instance per digit. Update then gives each digit a
 * NumberPlateEffect 0.1 s apart, whose tweens fade it in and drop it into place. Once the timer
 * passes destroyTime with auto-destruct on, the component removes itself and OnDestroy deletes the
 * holder with its digits.
 */
using System.Collections;
using UnityEngine;
using MissionBattle;

public class NumberPlate : MonoBehaviour
{
    private const float anim_time = 0.5f;

    private GameObject panel;
    private GameObject sprite_base;
    private UIGrid grid;
    public GameObject[] digit_sprite;
    public float destroyTime;
    private string prf_name;
    private string[] spr_name;
    private float timer = 0.0f;
    /// <summary>
    /// Default number, used only if Init is not called before Start.
    /// </summary>
    private long disp_num = 98765L;
    private Vector3 disp_pos = Vector3.zero;
    private Vector2 spr_size = new Vector2(30, 40);
    private int disp_cnt = 0;

    private GameObject prf_digit;

    private bool is_auto_destruct = false;

    public virtual void Awake()
    {
        panel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
        sprite_base = new GameObject("SpriteBase");
        grid = sprite_base.AddComponent<UIGrid>();
        sprite_base.transform.parent = panel.transform;
        sprite_base.transform.localPosition = Vector3.zero;
        sprite_base.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Must run before Start, which reads every value set here. The Vector3 size is narrowed into
    /// the Vector2 field, so z is dropped.
    /// </summary>
    protected void Init(Vector3 disp_pos, long disp_num, string prf_name, string[] spr_name, Vector3 spr_size, bool is_auto_destruct)
    {
        this.disp_num = disp_num;
        this.disp_pos = disp_pos;
        this.prf_name = prf_name;
        this.spr_name = spr_name;
        this.spr_size = spr_size;
        this.is_auto_destruct = is_auto_destruct;
    }

    private Color before_color = new Color(0, 0, 0, 0);
    private Color after_color = new Color(1, 1, 1, 1);
    private Vector3 before_pos = new Vector3(0, 30, 0);
    private Vector3 after_pos = new Vector3(0, 0, 0);

    /// <summary>
    /// Returns at once if the digit already has a NumberPlateEffect, so Update's per-frame calls
    /// start each digit's tweens only once. Both tweens run for anim_time and call back on the
    /// digit every frame. The digit fades from transparent black to opaque white and bounces down
    /// from 30 units above its rest spot.
    /// </summary>
    protected void AttachEffect(GameObject go, float delay = 0f)
    {
        NumberPlateEffect npe = go.GetComponent<NumberPlateEffect>();
        if (npe != null)
        {
            return;
        }

        npe = go.AddComponent<NumberPlateEffect>();

        float time = anim_time;

        Hashtable values_color = iTween.Hash("from", before_color, "to", after_color, "time", time, "delay", delay,
                "onupdate", "UpdateColor", "name", "Color");
        iTween.ValueTo(go, values_color);

        Hashtable values_pos = iTween.Hash("from", before_pos, "to", after_pos, "time", time, "delay", delay,
                "onupdate", "UpdatePosition", "easeType", "easeOutBounce", "name", "Position");
        iTween.ValueTo(go, values_pos);
    }

    public virtual void Start()
    {
        int len = disp_num.ToString().Length;

        grid.cellWidth   = spr_size.x;
        grid.cellHeight  = spr_size.y;
        grid.maxPerLine  = len;
        grid.arrangement = UIGrid.Arrangement.Horizontal;
        // Shifts the row left by half its width plus half a cell so it is centred on disp_pos.x:
        // with 3 digits of width 30, x − 45 + 15 = x − 30, giving cells at x−30, x and x+30.
        grid.transform.localPosition = new Vector3(disp_pos.x - len * spr_size.x * 0.5f + spr_size.x * 0.5f, disp_pos.y, disp_pos.z);

        if(MissionBattleManager.Instance != null && MissionBattleManager.Instance.IsFollwer)
        {
            // For a follower, the grid is instead placed at disp_pos in world space, with no
            // centring.
            grid.transform.position = disp_pos;
        }

        prf_digit = ResourceLoader.Load<GameObject>(prf_name);

        digit_sprite = new GameObject[len];
        long disp_num_buff = disp_num;

        for(int i = 0; i < len; i++)
        {
            GameObject go = digit_sprite[i] = GameObject.Instantiate(prf_digit) as GameObject;
            go.name = "Digit" + i.ToString("d2");
            UISprite spr = go.GetComponent<UISprite>();

            // Takes digits from the most significant down: for 98765 with len 5, i=0 gives pow
            // 10000 and digit 9, leaving 8765. Each digit indexes spr_name, so spr_name needs
            // entries for 0 to 9.
            int pow = (int)Mathf.Pow(10, len - i - 1);
            long disp_num_work = disp_num_buff / (long)pow;
            spr.spriteName = spr_name[disp_num_work];
            spr.width      = (int)spr_size.x;
            spr.height     = (int)spr_size.y;

            disp_num_buff -= disp_num_work * pow;

            go.transform.parent        = sprite_base.transform;
            go.transform.localScale    = new Vector3(1, 1, 1);
            go.transform.localPosition = Vector3.zero;

            // Digits start invisible until their color tween fades them in.
            Color temp = new Color(1, 1, 1, 0);
            spr.color = temp;
        }

        prf_digit = null;

        // 生成処理が終わるまでの時間を計算する
        destroyTime = digit_sprite.Length * 0.1f + anim_time + 0.5f;
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;

        if (digit_sprite == null)
        {
            return;
        }

        for (int i = 0; i < digit_sprite.Length; i++)
        {
            // Digit i becomes eligible 0.1·i seconds after start, which staggers the entry.
            if (timer < 0.1f * i)
            {
                continue;
            }

            AttachEffect(digit_sprite[i]);
        }

        // Destroy(this) removes only this component; OnDestroy then deletes the digits through
        // sprite_base.
        if (IsFinish() && is_auto_destruct)
        {
            Destroy(this);
        }
    }

    public virtual void OnDestroy()
    {
        if (sprite_base != null)
        {
            Destroy(sprite_base);
        }
        prf_digit = null;
    }

    /// <summary>
    /// With 5 digits, destroyTime is 5·0.1 + 0.5 + 0.5 = 1.5 s, so this turns true once the timer
    /// passes 1.5 s.
    /// </summary>
    protected bool IsFinish()
    {
        if (timer > destroyTime)
        {
            return true;
        }
        return false;
    }
}
