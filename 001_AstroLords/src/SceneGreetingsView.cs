/*
 * Shows a localized greeting for the current scene once, on the frame after Start, then fades out
 * and destroys the label. It appears only when the shown base is under full control and no lord of
 * the current player is level 5 or higher.
 */
using UnityEngine;
using System.Collections;
using AstroLords.Player;

public class SceneGreetingsView : MonoBehaviour {
	
	private bool _isShown = false;

	[SerializeField]
	private UILabel _greetingsLabel;

	void Start()
	{
		MonoBehaviourInstance.ExecuteAtNextFrame(() => {
			ShowGreetings();
		});
		
	}

    void ShowGreetings()
    {
		if (BaseView2.ShownBase == null)
		{
	        return;
		}
		
		var show = BaseView2.ShownBase.FullControl
			&& !_isShown && _greetingsLabel != null;
	    
	    var isTarget = true;
        foreach (var ownLord in PlayerModel.CurrPlayer.OwnLords)
        {
            if (ownLord.level >= 5)
            {
                isTarget = false;
                break;
            }
        }
        show &= isTarget;

        if (!show)
        {
            if (_greetingsLabel != null)
            {
                _greetingsLabel.gameObject.SetActive(false);
            }
	        return;
        }

        _greetingsLabel.gameObject.SetActive(true);
        _isShown = true;

		// The key is built from the scene, so a scene named X looks up X_SCENE_GREETINGS.
		_greetingsLabel.text = AstroLordsLocalization.getValue(string.Format("{0}_SCENE_GREETINGS", Scene.CurrentScene));

        StartCoroutine(GreetingsFadingOut(_greetingsLabel));
    }

    public IEnumerator GreetingsFadingOut(UILabel label)
    {
        // After two seconds, alpha drops by one unit per second. Starting from 1, it takes about
        // 0.9 s to fall to 0.1, and then the label object is destroyed.
        yield return new WaitForSeconds(2);

        while (label.alpha > 0.1)
        {
            label.alpha -= Time.deltaTime;
            yield return null;
        }
        
        Destroy(label.gameObject);
    }
}
