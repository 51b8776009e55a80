/*
 * Exposes the own and rival guild names as properties that read and write the text of two labels
 * assigned in the Inspector.
 */
using UnityEngine;

public class GvGStartEffect : MonoBehaviour
{
	[SerializeField]
	private UILabel ownGuildNameLabel = null;
	[SerializeField]
	private UILabel rivalGuildNameLabel = null;

	public string OwnGuildName
	{
		get { return ownGuildNameLabel.text; }
		set { ownGuildNameLabel.text = value; }
	}
	public string RivalGuildName
	{
		get { return rivalGuildNameLabel.text; }
		set { rivalGuildNameLabel.text = value; }
	}
}
