/*
 * Keeps the player's resource counts on a base in step with commands that spend resources.
 * assertOnEnoughResources is a static pre-check that compares each requested quantity with the
 * base's current count and raises an alert for the first shortfall. When the server answers,
 * DoInvokeResult subtracts every listed quantity from the same base. Both paths pick the base the
 * same way: the shown base, unless the command names its own base.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Services {
public class ChangeResourcesResponder : Responder
{
    public ChangeResourcesResponder() : base(null) { }

    /// <summary>
    /// Built lazily on the first lookup and shared by all instances.
    /// </summary>
    private static Dictionary<EntityType, string> _errorCodesMap = null;

    private static long getBaseIdBySource(IChangedResourcesCommand source)
    {
        var baseId = BaseView2.ShownBaseId;

        if (ClassUtils.isImplementInterface<IChangedResourcesOnBaseCommand>(source))
        {
            baseId = (source as IChangedResourcesOnBaseCommand).getBaseId;
        }

        return baseId;
    }

    /// <summary>
    /// Returns true when a resource is short and the alert has been shown, and false when the
    /// command may go ahead. It also returns false, with no check, while an alien base is shown.
    /// Example: a base holds 50 deuterium and the command needs 80; 50 − 80 &lt; 0, so the
    /// deuterium alert shows and true is returned. Later resources are not checked.
    /// </summary>
    public static bool assertOnEnoughResources(IChangedResourcesCommand source)
    {
        var baseId = getBaseIdBySource(source);

        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return false;
        }

        var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);

        foreach (var toCheckResource in source.getChangedResources)
        {
            // Zero quantities never block.
            if (toCheckResource.quantity == 0) { continue; }

            var countInBase = AppUtils.entityCountByBase(baseModel.Id, toCheckResource.type);

            if (countInBase - toCheckResource.quantity < 0)
            {
                assertNotEnoughResource(toCheckResource.type);
                return true;
            }
        }
        return false;
    }

    private static string errorCodeByEntityType(EntityType type)
    {
        if (null == _errorCodesMap)
        {
            _errorCodesMap = new Dictionary<EntityType, string>();
            _errorCodesMap.Add(EntityType.Credits, AppGlobalConstants.ErrorCodes.NotEnoughCredits);
            _errorCodesMap.Add(EntityType.Deuterium, AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
            _errorCodesMap.Add(EntityType.Minibot, AppGlobalConstants.ErrorCodes.NotEnoughMinibots);
            _errorCodesMap.Add(EntityType.Tritium, AppGlobalConstants.ErrorCodes.NotEnoughTritium);
            _errorCodesMap.Add(EntityType.Spy, AppGlobalConstants.ErrorCodes.NotEnoughSpies);
            _errorCodesMap.Add(EntityType.Microchip, AppGlobalConstants.ErrorCodes.NotEnoughMicrochips);
        }
        if (!_errorCodesMap.ContainsKey(type))
        {
            UnityEngine.Debug.LogError("Not found error code for " + type);
        }
        return _errorCodesMap[type];
    }

    private static void assertNotEnoughResource(EntityType type)
    {
        PopUpController.Instance.showAlertWithMessageKey(errorCodeByEntityType(type));
    }

    protected override void DoInvokeResult(Response response)
    {
        if (!ClassUtils.isImplementInterface<IChangedResourcesCommand>(response.command))
        {
            UnityEngine.Debug.LogWarning(response.command + " not implement " + typeof(IChangedResourcesCommand));
            return;
        }

        // Each listed resource is subtracted locally once the server has accepted the command.
        var commnad = response.command as IChangedResourcesCommand;

        long baseId = getBaseIdBySource(commnad);
        foreach (var resource in commnad.getChangedResources)
        {
            decrementEntityItemsAmount(baseId, resource);
        }
    }

    private void decrementEntityItemsAmount(long baseId, ResourceInfo resource)
    {
        int amountAfterChanged = AppUtils.entityCountByBase(baseId, resource.type);
        // Clamped at zero. Example: 100 credits with a change of 150 stores 0, not −50.
        amountAfterChanged = UnityEngine.Mathf.Max(0, amountAfterChanged - resource.quantity);

        AppUtils.changeEntitiesCountOnBase(baseId, resource.type, amountAfterChanged);
    }
}
}
