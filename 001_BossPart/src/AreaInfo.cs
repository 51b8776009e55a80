/// <summary>
/// 非3D信息类
/// </summary>
public class AreaInfo
{
    /// <summary>
    /// 背景
    /// </summary>
    public int background;
    /// <summary>
    /// 天空
    /// </summary>
    public string sky_path;
    /// <summary>
    /// 云
    /// </summary>
    public string cloud_path;
    /// <summary>
    /// 绑定默认天空名
    /// </summary>
    public static readonly string DEFAULT_SKY_BASE = "Sky/Blue/BLUE000/SKY_BLUE000";
    /// <summary>
    /// GVGBoss path loop skybox 1,2,3,4
    /// </summary>
    public static readonly string DEFAULT_SKY_BASE_GVG = "Sky/Blue/BLUE000/";
    /// <summary>
    /// 绑定默认云模型
    /// </summary>
 	public static readonly string DEFAULT_CLOUD_PATH = "Effects/cloud/sky_eff_BLUE000";
    /// <summary>
    ///绑定默认天空名
    /// </summary>
    public static readonly string DEFAULT_SKY_NAME = "SKY_BLUE000";
 	public AreaInfo()
        : base()
    {
        // New instances go through clear() so they start with exactly the same defaults as a reset
        // entry; change defaults there only.
        clear();
    }
    /// <summary>
    /// 播放默认天空时，赋值相应信息
    /// </summary>
    public void clear()
    {
        background = 1;
        // The sky path and cloud effect are set together so both default to the BLUE000 set.
        sky_path = DEFAULT_SKY_BASE;
        cloud_path = DEFAULT_CLOUD_PATH;
    }

}
