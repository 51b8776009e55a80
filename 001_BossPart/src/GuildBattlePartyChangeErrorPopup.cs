/*
 * Declares a confirm popup that adds nothing to ConfirmPopupBase.
 */
using UnityEngine;

public class GuildBattlePartyChangeErrorPopup : ConfirmPopupBase
{

}
