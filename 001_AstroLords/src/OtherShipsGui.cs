/*
 * Keeps a floating label for another ship in step with that ship. Once both the battle instance
 * and ShipBase are set, it colours the name and health bar by friend/enemy colour and moves itself
 * to a new depth. After that, each frame it redraws the health fill and HP text from the ship
 * view's shown HP. It destroys itself when its ship is gone, or has 0 HP and cannot respawn. Start
 * must find the children named "name" and "hp" before initialisation uses the name label.
 */
using Battle;
using UnityEngine;

public class OtherShipsGui : MonoBehaviour
{

    ShipBase _shipBase;
    [SerializeField] private UISprite _healthBar;
    private UILabel _userName;
    private UILabel _hpLabel;
    public GameObject DispelSprite;

    public UILabel _retreatLabel;

    private bool _inited;
    /// <summary>
    /// Shared by every instance. Each initialisation adds 5 and wraps after 100, so successive
    /// labels sit at depths 5, 10, … 100, 0, 5.
    /// </summary>
    private static float _nextZOrder = 0;

    public ShipBase ShipBase
    {
        get
        {
            return _shipBase;
        }
        set
        {
            _shipBase = value;
        }
    }


    void Start()
    {
        UILabel[] listOfLabels = GetComponentsInChildren<UILabel>();
        foreach (var label in listOfLabels)
        {
            if (label.gameObject.name == "name")
            {
                _userName = label;
            }
            if (label.gameObject.name == "hp")
            {
                _hpLabel = label;
            }
        }

        InitIfNeeded();
    }

    public Vector2 GetShipGuiPos()
    {
        Transform trans = _healthBar.gameObject.transform;
        Transform parent = trans.parent;
        return parent.InverseTransformPoint(trans.position);
    }

    // Update is called once per frame
    void Update()
    {
        InitIfNeeded();

        if (ShipBase)
        {
            if (ShipBase.CurrHP == 0 && !ShipBase.CanBeRespawned)
            {
                if (ShipBase.Id == 9)
                {
                    Debug.Log("hi");
                }
                // Destroy takes effect at the end of the frame, so the rest of Update still runs
                // this frame.
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
        if (ShipBase != null)
        {

            if (_healthBar != null)
            {
                // Example: shown HP 30 of MaxHP 120 fills a quarter of the bar.
                _healthBar.fillAmount = (float)ShipBase.View.ShownHP / ShipBase.MaxHP;
            }
            if (_hpLabel != null)
            {
                _hpLabel.text = ShipBase.View.ShownHP.ToString();
            }
        }
    }

    void OnDisable()
    {
        // Cleared so that after re-enabling, colour, name and a fresh depth are applied again.
        _inited = false;
    }

    void OnEnable()
    {
        if (_retreatLabel != null)
        {
            _retreatLabel.gameObject.SetActive(false);
        }
    }

    private void InitIfNeeded()
    {
        if (_inited)
        {
            return;
        }

        if (BattleInstance.Instance == null || ShipBase == null)
        {
            return;
        }

        _inited = true;

        Color teamColor = BattleInstance.Instance.GetFriendEnemyColor(ShipBase.Id);

        _nextZOrder = _nextZOrder >= 100 ? 0 : _nextZOrder + 5;
        this.transform.localPosition = Vector3.forward * _nextZOrder;
        _userName.color = teamColor;
        if (_healthBar != null)
        {
            _healthBar.color = teamColor;
        }
        _userName.text = ShipBase.ShownShipName;

    }
}
