/*
 * Keeps a UI icon over a point in the 3D arena by projecting _worldPos through the main camera
 * every frame, and shows the arena's total battle count while the icon is enabled. Callers and
 * subclasses set _worldPos, and hovering swaps the frame's colour.
 */
using UnityEngine;

public class BasicIconInArena : MonoBehaviour
{
    [SerializeField] protected UISprite _commonObject;
    protected Vector3 _worldPos;
    [SerializeField] protected Color _commonHoverColor;
    [SerializeField] protected Color _commonColor;
    [SerializeField] private GameObject _playersAtArenaCountParent;
    [SerializeField] private UILabel _totalPlayersLabel;
    

    protected virtual void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        // Viewport coordinates are shifted so the screen centre is 0, then scaled to UI pixels. A
        // point at viewport x 0.75 on a 1920-pixel camera with adjustment 1 lands at x = 480.
        // Depth is squeezed into a z value near 1200.
        Vector3 screenPos = Camera.main.WorldToViewportPoint(_worldPos);
        screenPos.x -= 0.5f;
        screenPos.y -= 0.5f;
        screenPos.x *= (UICamera.mainCamera.pixelWidth) * _pixelSizeAdjustment;
        screenPos.y *= (UICamera.mainCamera.pixelHeight) * _pixelSizeAdjustment;
        screenPos.z = 1200 + screenPos.z * 0.01f;

        transform.localPosition = screenPos;

    }

    private float _pixelSizeAdjustment;

    void OnEnable()
    {
        // With no UIRoot the adjustment keeps its default 0, and the icon sits at x = y = 0.
        if (UIRoot.list != null && UIRoot.list.Count > 0) _pixelSizeAdjustment = UIRoot.list[0].GetPixelSizeAdjustment(Screen.height);
        ArenaModel.OnBattlesChanged += UpdateStatistics;
    }

    void OnDisable()
    {
        ArenaModel.OnBattlesChanged -= UpdateStatistics;
    }

    private void UpdateStatistics()
    {
        // Runs on the next frame rather than inside the change event; the parent is shown only
        // when the total is above zero.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                           {
                               var totalBattles = BattleStatisticManager.ReturnTotalQuantity();
                               if (_playersAtArenaCountParent != null)
                               {
                                   _playersAtArenaCountParent.SetActive(totalBattles > 0);
                               }
                               if (_totalPlayersLabel != null)
                               {
                                   _totalPlayersLabel.text = totalBattles.ToString();
                               }
                           });
    }

    public void SetBossCardWorldPos(int index)
    {
        _worldPos = ArenaButtons.GetBattleIconPosition(index);
    }

    public void SetCreateBattleWorldPos()
    {
        // Puts the create-battle button 50 units above the ring centre that GetBattleIconPosition
        // uses (x = -1000).
        _worldPos = Vector3.up * 50f;
        _worldPos = new Vector3(_worldPos.x - 1000, _worldPos.y, _worldPos.z); ;
    }


    protected virtual void OnMouseEnter()
    {
        _commonObject.color = _commonHoverColor;
    }

    protected virtual void OnMouseExit()
    {
        _commonObject.color = _commonColor;
    }
}
