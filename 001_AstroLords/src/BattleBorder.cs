/*
 * Draws four thick line borders around the battle area and resizes them every frame from the scene
 * dimensions in BattleConfig. The lines start hidden and are shown once Delay seconds have passed
 * since Start. When set, a ships pivot is placed at x = scene width and y = half the scene height.
 * When CameraDepend is set, the camera controller's position is also passed to the border
 * material.
 */
using UnityEngine;

public class BattleBorder : MonoBehaviour
{
    [SerializeField]
    Transform ShipsPivot;

    public float Delay = 10.0f;
    private float _CurTime;
    public float width = 1.0f;

    [SerializeField]
    protected LineRenderer _bottom;
    [SerializeField]
    protected LineRenderer _top;
    [SerializeField]
    protected LineRenderer _right;
    [SerializeField]
    protected LineRenderer _left;

    [SerializeField]
    protected Material _material;

    private Vector3[] _position;

    [SerializeField]
    protected Transform BattleCameraController;

    public float movementMod = 1.0f;
    public bool CameraDepend;

    private float _X;
    private float _Y;
    private float _halfCurrWidth;
    public float _Z = 1.0f;

    void Start()
    {
        _CurTime = Time.time;
        _position = new Vector3[8];

        // If any border is unassigned, only a warning is logged and the lines keep the state they
        // have in the scene.
        if (_bottom == null || _top == null || _right == null || _left == null)
        {
            Debug.LogWarning(name + " have no borders initialized");
            return;
        }

        _bottom.enabled = false;
        _top.enabled = false;
        _left.enabled = false;
        _right.enabled = false;

    }

    void Update()
    {
        // After the delay the lines are enabled again on every frame, not only once.
        if (Time.time > _CurTime + Delay)
        {
            _bottom.enabled = true;
            _top.enabled = true;
            _left.enabled = true;
            _right.enabled = true;
        }

        if (Battle.BattleConfig.Instance != null)
        {
            _X = Battle.BattleConfig.Instance.SceneWidth;
            _Y = Battle.BattleConfig.Instance.SceneHeight;

            if (ShipsPivot)
                ShipsPivot.position = new Vector3(_X, _Y * 0.5f, ShipsPivot.transform.position.z);
            SetPos();
            if (CameraDepend)
                SetUV();
        }
    }

    private void SetPos()
    {
        // Each border is pushed outward by the camera controller's CameraBorder plus 200 and
        // widened by 200, so the band reaches beyond the scene edges.
        float Distortion = AstroLords.Battle.BattleCameraController.Instance.CameraBorder + 200;
        // To make sure there are no empty space left
        float _curWidth = width + 200;
        // With width 1 each line is 201 thick and half of that is 100.5. For a scene width of 1000
        // and a CameraBorder of 0, the bottom line runs from x -200 to 1200 at y 100.5 - 200 =
        // -99.5.
        _halfCurrWidth = _curWidth / 2;


        _position[0] = new Vector3(0 - Distortion, _halfCurrWidth - Distortion, _Z);
        _position[1] = new Vector3(_X + Distortion, _halfCurrWidth - Distortion, _Z);
        _bottom.SetPosition(0, _position[1]);
        _bottom.SetPosition(1, _position[0]);
        _bottom.SetWidth(_curWidth, _curWidth);

        _position[2] = new Vector3(0 - Distortion, _Y - _halfCurrWidth + Distortion, _Z);
        _position[3] = new Vector3(_X + Distortion, _Y - _halfCurrWidth + Distortion, _Z);
        _top.SetPosition(0, _position[2]);
        _top.SetPosition(1, _position[3]);
        _top.SetWidth(_curWidth, _curWidth);

        _position[4] = new Vector3(_halfCurrWidth - Distortion, 0 - Distortion, _Z);
        _position[5] = new Vector3(_halfCurrWidth - Distortion, _Y + Distortion, _Z);
        _left.SetPosition(0, _position[4]);
        _left.SetPosition(1, _position[5]);
        _left.SetWidth(_curWidth, _curWidth);

        _position[6] = new Vector3(_X - _halfCurrWidth + Distortion, 0 - Distortion, _Z);
        _position[7] = new Vector3(_X - _halfCurrWidth + Distortion, _Y + Distortion, _Z);
        _right.SetPosition(0, _position[7]);
        _right.SetPosition(1, _position[6]);
        _right.SetWidth(_curWidth, _curWidth);
    }

    private void SetUV()
    {
        // The shader receives the camera position divided by movementMod, with y halved again. A
        // camera at (400, 300) with movementMod 2 gives 200 and 75.
        _material.SetFloat("_Cam_X", BattleCameraController.transform.position.x / movementMod);
        _material.SetFloat("_Cam_Y", BattleCameraController.transform.position.y / movementMod / 2);
    }
}
