/*
 * A single scene-wide instance holds the transforms of registered billboards. Every frame, edit
 * mode included, it gives them all one rotation taken from a camera. Billboards join through
 * AddBillboard and leave when their Destroyed event fires.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BillboardManager : MonoBehaviour
{
    [SerializeField]
    private Transform _camera;
    
    private bool _isInited;
    
    private static BillboardManager _instance = null;
    public static BillboardManager instance
    {
        get
        {
            return _instance;
        }
    }
    
    private readonly List<Transform> _billboards = new List<Transform>();
    
    private void Awake()
    {
        // The most recently woken manager becomes the instance, replacing any earlier one.
        if (_instance != null)
        {
            Debug.LogWarning("Billboard already initialized! Destroying.");
            
            if (Application.isEditor)
                DestroyImmediate(_instance.gameObject);
            else
                Destroy(_instance);
        }
        
        _instance = this;
    }
    
    private void Update()
    {
        // Without a serialized camera it waits frame by frame for Camera.current, then keeps that
        // camera; once inited it never looks again.
        if (!_isInited)
        {
            if (_camera == null)
            {
                if (Camera.current == null)
                {
                    return;
                }
                
                _camera = Camera.current.transform;
            }
            
            _isInited = true;
        }
        
        if (_camera != null)
        {
            // LookRotation treats the camera's world position as a direction from the origin, so
            // every billboard gets the same rotation.
            var rotation = Quaternion.LookRotation(_camera.position);  
            foreach (var t in _billboards)
                t.rotation = rotation;
        }
    }
    
    private void OnDestroy()
    {
        _billboards.Clear();
        if (_instance == this)
            _instance = null;
        _camera = null;
        _isInited = false;
    }
    
    private void item_Destroyed(object sender, System.EventArgs e)
    {
        _billboards.Remove(((Billboard)sender).transform);
    }

    public void AddBillboard(Billboard item)
    {
        _billboards.Add(item.transform);
        item.Destroyed += item_Destroyed;
    }
}
