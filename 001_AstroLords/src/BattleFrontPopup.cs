/*
 * Battle-front popup. While it is open, it renders the asteroid object into a texture and hides
 * the scene copy. Its repeat button leaves the current battle, resets tutorial state and requests
 * a new demo battle.
 */
using UnityEngine;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Tutorial;

public class BattleFrontPopup : MonoBehaviour
{

    [SerializeField]
    private RenderedObjectTexture _rendObj;

    private GameObject obj;

	// Use this for initialization
	void Start () {

        // The asteroid clone must exist when the popup starts. OnDisable reactivates it and hides
        // the rendering.
        obj = GameObject.Find("AsteroidInBattleFront(Clone)");

        _rendObj.Show(obj.transform);
        obj.SetActive(false);
	}
	
    void OnDisable()
    {
        _rendObj.Hide();
        obj.SetActive(true);
    }

    public void RepeatButtonClick(){
        Debug.Log("repeat");
        BattleClient.ExitBattle();
        BattleView.Instance.DestroyDecorations();
        TutorialController.EndTutorial(false);
        TutorialHideableButtonsModel.Init();
        NetworkCommandsProcessor.Instance.SendStartDemoBattle(StartDemoBattleResponce);
    }

    /// <summary>
    /// On failure the server's error string is shown as a message key; on success the popup closes.
    /// </summary>
    private static void StartDemoBattleResponce(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            PopUpController.Instance.showAlertWithMessageKey(
                                                             responseData.GetString("error"));
            return;
        }
        PopUpController.Instance.closePopup();
    }

    public void RegistrationButtonClick()
    {
    }

    void OnEnable()
    {
        PopUpController.Instance.closeAllPopups();
    }
   
}
