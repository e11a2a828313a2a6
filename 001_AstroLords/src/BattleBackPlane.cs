/*
 * Keeps a background plane just in front of the battle camera, sized to fill its view, and feeds
 * the camera's x/y position to the plane's material for parallax. Awake caches the camera, the
 * offset to the near plane and the material. Update rescales the plane when the field of view
 * changes and sends the new position when the camera moves. LateUpdate moves the plane after the
 * camera has moved for the frame.
 */
using UnityEngine;
using AstroLords.Battle;

public class BattleBackPlane : MonoBehaviour
{
    GameObject _backPlane;
    Camera _cam;
    float _cachedFOV, _curFOV;
    Vector2 _cachedCameraPos;
    Vector2 _currPos;
    Material _myMat;
    float _distortUV;
    float pos;
    float h;
    Vector3 _toCameraNearClipPlane;

    void Awake()
    {
        _cam = BattleView.Instance.BattleCamera;
        _backPlane = gameObject;
        _cachedCameraPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);
        _distortUV = 1;
        // Placing the plane 0.01 past the near plane keeps it from being clipped. Its height is
        // 2·near·tan(fov/2): a near plane of 0.3 and fov 60 give 2·0.31·0.577 ≈ 0.36 units.
        float near = _cam.nearClipPlane + 0.01f;
        _toCameraNearClipPlane = _cam.transform.forward * near;
        float height = Mathf.Tan(_cam.fov*Mathf.Deg2Rad*0.5f)*near*2;
        _backPlane.transform.localScale = new Vector3(height * (Screen.width / Screen.height),height,1);
        _myMat = _backPlane.renderer.sharedMaterial;
    }

    void Update()
    {
        if (_distortUV > 0) 
        {
            updateUVdistort(Time.deltaTime);
        }

        _curFOV = _cam.fieldOfView;
        // _cachedFOV starts at 0, so the first Update runs updateSize.
        if (_curFOV != _cachedFOV)
        {
            updateSize();
        }

        _currPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);
        if (_currPos != _cachedCameraPos)
        {
            updateParallax();
        }
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so that the camera's own movement for this frame is already applied
        // when the plane follows it.
        _backPlane.transform.position = _cam.transform.position + _toCameraNearClipPlane;
    }

    void updateSize()
    {
        _cachedFOV = _cam.fieldOfView;
        if (Application.isEditor)
        {
            float near = _cam.nearClipPlane + 0.01f;
            float height = Mathf.Tan(_cam.fov * Mathf.Deg2Rad * 0.5f) * near * 2;
            _backPlane.transform.localScale = new Vector3(height*_cam.aspect, height*_cam.aspect, 1);
        }
        // so it will be HD
        if (!Application.isEditor)
        {
            pos = _cam.nearClipPlane + 0.01f;
            h = Mathf.Tan(_cam.fov * Mathf.Deg2Rad * 0.5f) * pos * 2;
            _backPlane.transform.localScale = new Vector3(h * _cam.aspect, h * _cam.aspect, 1);
        }
    }

    void updateUVdistort(float time)
    {
    }

    void updateParallax()
    {
        _myMat.SetVector("_CamPos", new Vector4(_cam.transform.position.x, _cam.transform.position.y, 0, 0));

        _cachedCameraPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);
    }

}
