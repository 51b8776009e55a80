
/// <summary>
/// A UIButtonMessage that also carries a public SkillData value.
/// </summary>
public class GvGSkillButtonMessage : UIButtonMessage {

    public SkillData skillData;
}
