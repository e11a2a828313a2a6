using AstroLords.Domain.Diplomacy;
using UnityEngine;

/// <summary>
/// One union offer in the offers list: the other player's name, and which way the offer goes.
/// </summary>
public class UnionOfferView : MonoBehaviour
{
    [SerializeField]
    private UILabel _userNameLabel;

    [SerializeField]
    private GameObject _incomingOfferParent;

    [SerializeField]
    private GameObject _outgoingOfferParent;

    public void Init(UnionOfferInfo offer)
    {
        if (_userNameLabel != null)
            _userNameLabel.text = offer.Username;
        GameObjectUtils.setActive(_incomingOfferParent, offer.OfferToMe);
        GameObjectUtils.setActive(_outgoingOfferParent, !offer.OfferToMe);
    }
}
