/*
 * Tutorial skip panel: it hides itself on Awake, and OnTutorialStepSkip either ends a trial
 * tutorial through the server or advances the tutorial step.
 */
namespace MissionBattle.UI
{
    using UnityEngine;

    /// <summary>
    /// チュートリアルステップ進行用遷移クラス
    /// </summary>
    public class MissionBattleTutorialDebugViewController : MonoBehaviour
    {
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Awake()
        {
            // 画面タップ後も進行できるので
            var isDebugTest = false;
            isDebugTest = false;
            // isDebugTest is false at this point, so the object is deactivated on every Awake.
            this.gameObject.SetActive(isDebugTest);
        }
        
        public void OnTutorialStepSkip()
        {
            Debug.Log("OnTutorialStepSkip");
            if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.TRIAL)
            {
                // Trial tutorials end through an API call. Only a successful reply moves to My
                // Page; a failure is just logged, and the scene stays.
                BaseSingleton<GameApiManager>.Instance.GetMissonTutorialEnd(
                    (object result) =>
                    {
                        MyPageSceneManager.ChangeSceneToMyPage(string.Empty);
                    },
                    (string error) =>
                    {
                        Debug.LogError("チュートリアルエンド失敗:" + error);
                    }
                );
            }
            else
            {
                // Non-trial tutorials advance by letting TutorialStepManager check the current
                // step.
                BaseSingleton<TutorialStepManager>.Instance.Check();
            }
        }
    }
}
