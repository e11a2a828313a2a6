/*
 * Builds a selectable avatar grid. AvatarPage creates one AvatarSlot per AvatarInfo, and each slot
 * shows its texture. A click goes from the slot to the page and then to the page's
 * AvatarPageBehaviour parent, which receives the chosen avatar.
 */
using AstroLords.UI.Profile.Domain;
using UnityEngine;

public class AvatarInfo
{
  public AvatarInfo(string guid, Texture2D texture)
  {
    this.guid = guid;
    this.texture = texture;
  }

  public string guid { get; private set; }

  public Texture2D texture { get; private set; }
}

public class AvatarPage : ProfilePage
{
  [SerializeField]
  private AvatarSlot _slotPrefab;

  public override void AddItem(object item)
  {
    var slot = NGUITools.AddChild(this.gameObject, _slotPrefab.gameObject, false).GetComponent<AvatarSlot>();
    slot.Build((AvatarInfo) item, this);
    // Giving every slot the page transform as radio root makes the slots one group, so checking
    // one unchecks the others.
    slot.GetComponent<UICheckbox>().radioButtonRoot = gameObject.transform;
    base.AddItem(item);
  }

  public void ChooseAvatar(AvatarInfo _info)
  {
    // Requires the page's parent to be an AvatarPageBehaviour; for any other parent type the
    // as-cast yields null.
    var parent = this._parent as AvatarPageBehaviour;
    parent.ChooseAvatar(_info);
  }
}

public class AvatarSlot : MonoBehaviour
{
  [SerializeField]
  private MeshRenderer _renderer;
  [SerializeField]
  private UICheckbox _checkBox;

  private AvatarInfo _info;
  private AvatarPage _parent;

  public void Build(AvatarInfo info, AvatarPage parent)
  {
    _info = info;
    _parent = parent;
    _renderer.material.mainTexture = _info.texture;
  }

  public void OnSlotClick()
  {
      _parent.ChooseAvatar(_info);
  }
}
