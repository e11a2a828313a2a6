/*
 * A concrete premium toggle whose service name and owner kind come from inspector fields. It
 * initializes on enable with either the shown base id or the current battle general id, and it
 * unsubscribes on disable.
 */
using AstroLords.Base;
using AstroLords.Player;

public class EnablePremiumServiceButtonByName : EnablePremiumServiceButton
{
	[UnityEngine.SerializeField]
	private string _premumServiceName;
	[UnityEngine.SerializeField]
	private bool _baseRelated;

    protected override string GetObservedServiceName()
    {
        return _premumServiceName;
    }

    void OnEnable()
    {
	    if (_baseRelated)
	    {
		    Init(BaseView2.ShownBaseId, true);
	    }
        else
        {
            Init(BattleClient.CurrentGeneralIdForBattle, false);
        }
    }

    void OnDisable()
	{
        Destroy();
	}
}
