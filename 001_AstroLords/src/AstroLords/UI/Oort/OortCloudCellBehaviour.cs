/*
 * Draws a latitude and longitude grid around the world origin and keeps its labels on screen: a
 * ring of equator labels at fixed world points, two columns of latitude labels that turn with the
 * camera yaw every frame, and a label for the highlighted position. Region outlines from
 * OortService and resource markers from the assigned enumerator become LineRenderers, which are
 * reused by child name under _container. OnEnable rebuilds the outlines and scales the containers,
 * Start creates the labels and caches the camera, and LateUpdate moves the labels every frame and
 * redraws the markers every ten seconds.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Services;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class OortCloudCellBehaviour : BaseBehaviour
    {
        [SerializeField] private Transform _prefabLabel;
        [SerializeField] private GameObject _container;
        [SerializeField] private GameObject _gridContainer;
        [SerializeField] private UICamera _uiCamera;
        [SerializeField] private StarSphereUV_oort_cloud _gridSphereComponent;
        [SerializeField] private Material _material;

        /// <summary>
        /// Scratch vertex buffer shared by all drawing: addPointInKm appends to it, and
        /// initLineRenderer copies it into a renderer and then clears it.
        /// </summary>
        private List<Vector3> _points = new List<Vector3>();
        /// <summary>
        /// Equator labels mapped to fixed world positions, which are projected to the screen every
        /// frame.
        /// </summary>
        private Dictionary<UILabel, Vector3> _labelsMap = new Dictionary<UILabel, Vector3>();
        /// <summary>
        /// Latitude labels from drawCircle, moved each frame by drawCircleByList with sign 1, which
        /// always hides the first entry.
        /// </summary>
        private List<UILabel> _leftBorderCircleLabels = new List<UILabel>();
        /// <summary>
        /// Latitude labels from drawCircle, moved each frame by drawCircleByList with sign -1,
        /// which always hides the first entry.
        /// </summary>
        private List<UILabel> _rightBrderCircleLabels = new List<UILabel>();
        private Camera _camera;
        private ExtendedTBDragOrbit _dragOrbit;
        private UILabel _highlightedCoo;
        /// <summary>
        /// Resources drawn as markers by initAsteroidObjects; while this is null, no markers are
        /// drawn.
        /// </summary>
        private IEnumerable<StarMapResource> _oortCloudAsteroidsEnumerator;
        private Color _color = Color.white;
        /// <summary>
        /// Line width for region outlines and for the radial part of resource markers.
        /// </summary>
        private const float _width = 0.04f;
        private const float angleStep = 0.34906584F; //назначаем шаг в 20°
        /// <summary>
        /// Countdown to the next marker refresh. It starts at 0, so the first LateUpdate draws the
        /// markers at once.
        /// </summary>
        private float _time;
        /// <summary>
        /// Number of outlines built by the last initOortObjects; while it is zero, LateUpdate tries
        /// again every frame.
        /// </summary>
        private int _oortObjectsCount;

        /// <summary>
        /// Unity runs Start after the first OnEnable, so the labels, _camera and _dragOrbit exist
        /// by the first LateUpdate but not during that first OnEnable.
        /// </summary>
        private void Start()
        {
            _camera = Camera.main;
            SettingsController.OnResolutionScreenChange += OnResolutionScreenChange;
            _dragOrbit = _camera.GetComponent<ExtendedTBDragOrbit>(); ;
            initGrid();
        }

        /// <summary>
        /// Removes the resolution handler added in Start and empties the label and point
        /// collections; keep it paired with Start's subscription.
        /// </summary>
        public override void Dealloc()
        {
            SettingsController.OnResolutionScreenChange -= OnResolutionScreenChange;
            _points.Clear();
            _labelsMap.Clear();
            _leftBorderCircleLabels.Clear();
            _rightBrderCircleLabels.Clear();
            base.Dealloc();
        }

        public void OnEnable()
        {
            base.OnEnable();
            // Falls back to a Mobile/Diffuse material when none is assigned; every line renderer
            // built here gets this same material.
            _material = null == _material ? new Material(Shader.Find("Mobile/Diffuse")) : _material;
            initOortObjects();

            // Takes the larger NGUI pixel-size adjustment of the two screen sides and divides it
            // by the UI camera's X scale unless that is zero; updateScale repeats this
            // computation, so any change must be made in both places.
            float widthScale = _container.transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.width);
            float heightScale = _container.transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);
            float scale = Mathf.Max(widthScale, heightScale);
            scale = _uiCamera.transform.localScale.x != 0 ? scale / _uiCamera.transform.localScale.x : scale;
            // Inverse of this object's world X scale; times 1.01, it becomes the grid container's
            // scale.
            float gridScale = 1f / this.transform.lossyScale.x;

            GameObjectUtils.setScale(_container, scale);

            GameObjectUtils.setScale(_gridContainer, gridScale * 1.01f);
            // getLabelIterator is lazy, so whoever enumerates it sees the label lists as they are
            // at that moment, including labels that Start creates after this first call.
            _gridSphereComponent.showGridWithAnimation(1, getLabelIterator());
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // Stops a pending updateScale coroutine before the grid is hidden with direction -1.
            StopAllCoroutines();

            if (null != _gridSphereComponent)
            {
                _gridSphereComponent.showGridWithAnimation(-1, null);
            }

        }

        private void OnResolutionScreenChange()
        {
            // Unity cannot start a coroutine on an inactive object; OnEnable recomputes the scale
            // when the object becomes active again.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            StartCoroutine(updateScale());
        }

        private IEnumerator updateScale()
        {
            // Waits half a second, then repeats the OnEnable scale computation unchanged.
            yield return new WaitForSeconds(0.5f);
            float widthScale = _container.transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.width);
            float heightScale = _container.transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);
            float scale = Mathf.Max(widthScale, heightScale);
            scale = _uiCamera.transform.localScale.x != 0 ? scale / _uiCamera.transform.localScale.x : scale;
            float gridScale = 1f / this.transform.lossyScale.x;

            GameObjectUtils.setScale(_container, scale);
            GameObjectUtils.setScale(_gridContainer, gridScale * 1.01f);
        }

        public IEnumerable<StarMapResource> oortCloudAsteroidsEnumerator { set { _oortCloudAsteroidsEnumerator = value; } }

        /// <summary>
        /// Projects every equator label from its stored world position, using clipping, so labels
        /// on the far side are hidden.
        /// </summary>
        private void drawCircleByDictionary(ref Dictionary<UILabel, Vector3> labelsMap)
        {
            foreach (UILabel label in labelsMap.Keys)
            {
                UpdateLabelPosition(labelsMap[label], label);
            }
        }

        /// <summary>
        /// Projects worldPos to screen pixels and moves the origin to the screen centre, because
        /// labels under _container are placed relative to the middle; on a 1920x1080 screen, point
        /// (960, 540) becomes local (0, 0). With clipping on, a label is hidden, and not moved,
        /// when the dot product of the point's direction and the camera's direction from the origin
        /// is below 0.17; this covers the whole far hemisphere.
        /// </summary>
        private void UpdateLabelPosition(Vector3 worldPos, UILabel label, bool clipping = true)
        {
            float half_w = Screen.width * 0.5f;
            float half_h = Screen.height * 0.5f;

            Vector3 screenPos = new Vector3();
            screenPos = _camera.WorldToScreenPoint(worldPos);

            if (clipping)
            {
                if (Vector3.Dot(worldPos.normalized, Camera.main.transform.position.normalized) < 0.17f)
                {
                    label.gameObject.setActive(false);
                    return;
                }
            }
            screenPos.x -= half_w;
            screenPos.y -= half_h;
            screenPos.z = 0f;

            if (!label.gameObject.activeInHierarchy)
            {
                label.gameObject.setActive(true);
            }

            label.transform.localPosition = screenPos;
        }

        /// <summary>
        /// Places the labels on a circle of radius 16.5 in the XY plane, 20° apart, starting at 0
        /// for sign -1 and at π for sign 1. Only the first pass matches the start angle, so the
        /// first label is always hidden. Each point is then turned about Y by the negated camera
        /// yaw plus sign times (16.5 + 2|y|) degrees. Example: with sign 1, the label at 200° has y
        /// = cos(200°)·16.5 ≈ -15.5, so it turns by -yaw + 47.5°.
        /// </summary>
        private void drawCircleByList(ref List<UILabel> labels, int sign)
        {
            const float radius = 16.5f;
            Vector3 screenPos = Vector3.zero;
            Vector3 point;
            float half_w = Screen.width * 0.5f;
            float half_h = Screen.height * 0.5f;
            float angle = sign == -1 ? 0 : Mathf.PI;
            // Negated yaw of the orbiting camera, added to every turn so the label columns rotate
            // with the view.
            float q = -_dragOrbit.transform.eulerAngles.y;

            foreach (var item in labels)
            {
                if (sign == -1 && angle == 0f
                 || sign == 1 && angle == Mathf.PI)
                {
                    angle += angleStep;
                    item.gameObject.setActive(false);
                    continue;
                }

                point = Vector3.zero;

                point.x = Mathf.Sin(angle) * radius;
                point.y = Mathf.Cos(angle) * radius;

                point = RotateVectorByAxis(point, q + radius * sign + Mathf.Abs(point.y) * 2 * sign);

                angle += angleStep;

                screenPos = _camera.WorldToScreenPoint(point);

                screenPos.x -= half_w;
                screenPos.y -= half_h;
                screenPos.z = 0f;

                if (!item.gameObject.activeInHierarchy)
                {
                    item.gameObject.setActive(true);
                }

                item.transform.localPosition = screenPos;
            }
        }

        /// <summary>
        /// Refreshes resource markers when the ten-second countdown runs out, rebuilds region
        /// outlines while none exist, then repositions the latitude, equator and highlighted
        /// labels.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            _time -= Time.deltaTime;
            if (_time < 0)
            {
                initAsteroidObjects();
                _time = 10f;
            }

            if (_oortObjectsCount == 0)
            {
                initOortObjects();
            }

            bool isActive = true;
            GameObjectUtils.setActive(_container, isActive);
            GameObjectUtils.setActive(_gridContainer, isActive);

            if (!isActive)
            {
                return;
            }

            drawCircleByList(ref _leftBorderCircleLabels, 1);
            drawCircleByList(ref _rightBrderCircleLabels, -1);

            drawCircleByDictionary(ref _labelsMap);

            UpdateHighlightedPos();
        }

        /// <summary>
        /// Shows the highlighted label only while OortHighlightManager's view is enabled. The label
        /// is projected without clipping, so it stays visible even over the far hemisphere; it sits
        /// 25 units below the point and shows the formatted longitude and latitude.
        /// </summary>
        private void UpdateHighlightedPos()
        {
            if (!OortHighlightManager.Instance.ViewEnabled)
            {
                _highlightedCoo.gameObject.SetActive(false);

                return;
            }
            else
            {
                _highlightedCoo.gameObject.SetActive(true);
            }

            UpdateLabelPosition(
                 GeometryUtils.getSphereLocation(OortHighlightManager.Instance.HighlightedPos, OortHighlightManager.Instance.Radius),
                 _highlightedCoo,
                 false);

            _highlightedCoo.transform.localPosition -= Vector3.up * 25f;

            _highlightedCoo.text = BaseLocationInfo.GetLocationString(OortHighlightManager.Instance.HighlightedPos.Longitude,
                 OortHighlightManager.Instance.HighlightedPos.Latitude);
        }

        /// <summary>
        /// Lazily yields the left latitude labels, then the right ones, then the equator labels.
        /// </summary>
        private IEnumerable<UILabel> getLabelIterator()
        {
            foreach (UILabel label in _leftBorderCircleLabels)
            {
                yield return label;
            }

            foreach (UILabel label in _rightBrderCircleLabels)
            {
                yield return label;
            }

            foreach (UILabel label in _labelsMap.Keys)
            {
                yield return label;
            }
        }

        /// <summary>
        /// Creates the latitude labels, then the equator ring at radius 16.5 and height 0, then the
        /// empty highlighted label. drawHorizontalCircle also fills _points, which initOortObjects
        /// and initAsteroidObjects clear before they use it.
        /// </summary>
        private void initGrid()
        {

            drawCircle();
            drawHorizontalCircle(16.5f, 0f, true);
            InitHighlightedPos();
        }

        private void InitHighlightedPos()
        {
            _highlightedCoo = createLabel(string.Empty);
        }

        /// <summary>
        /// Builds one closed outline per Oort object. Nebulae and trade stations each get their own
        /// point set from OortUtils at the configured cloud radius, but only their longitude and
        /// latitude are used, placed on the default radius 14.9. Existing children named
        /// lineRenderer are reused in order before any new ones are created.
        /// </summary>
        private void initOortObjects()
        {
            _oortObjectsCount = 0;

            Queue<GameObject> lineRenderers = new Queue<GameObject>(GameObjectUtils.childsByName(_container, "lineRenderer"));

            OortCloudConfig config = ConfigController.Instance.getConfig<OortCloudConfig>();

            foreach (DynamicSectorEntity oortObject in OortService.instance.oortObjects.Values)
            {
                _points.Clear();
                _oortObjectsCount++;
                List<BaseLocationInfo> geometryPoints = oortObject is NebulaInfo ?
                    OortUtils.getNebulaPoints(oortObject as NebulaInfo, config.oortCloudRadius) :
                    OortUtils.getTradeStationPoints(oortObject as TradeStationInfo, config.oortCloudRadius);

                int next = 0;
                // Runs one step past the end and wraps to index 0 to close the shape; 4 points
                // give the vertices 0, 1, 2, 3, 0.
                for (int i = 0; i <= geometryPoints.Count; i++)
                {
                    next = i == geometryPoints.Count ? 0 : i;
                    addPointInKm(geometryPoints[next].longitude, geometryPoints[next].latitude);
                }

                initLineRenderer(ref lineRenderers, "lineRenderer", _width);
            }

            foreach (GameObject go in lineRenderers)
            {
                go.GetComponent<LineRenderer>().enabled = false;
            }
        }

        /// <summary>
        /// For each resource, draws a radial line from the resource's own radius to radius 14.9 at
        /// the same longitude and latitude, then a 0.08-wide stroke from that point to 0.38 further
        /// in both longitude and latitude. Renderers left in the queue afterwards are disabled, so
        /// markers of resources no longer listed disappear.
        /// </summary>
        private void initAsteroidObjects()
        {
            if (null == _oortCloudAsteroidsEnumerator)
            {
                return;
            }

            Queue<GameObject> lineRenderers = new Queue<GameObject>(GameObjectUtils.childsByName(_container, "asteroidLineRenderer"));

            foreach (StarMapResource resource in _oortCloudAsteroidsEnumerator)
            {

                _points.Clear();
                addPointInKm(resource.locationInfo.longitude, resource.locationInfo.latitude, resource.radius);
                addPointInKm(resource.locationInfo.longitude, resource.locationInfo.latitude);

                initLineRenderer(ref lineRenderers, "asteroidLineRenderer", _width);

                // initLineRenderer has emptied _points, so this pair starts a separate line.
                addPointInKm(resource.locationInfo.longitude, resource.locationInfo.latitude);
                addPointInKm(resource.locationInfo.longitude + 0.38f, resource.locationInfo.latitude + 0.38f);
                initLineRenderer(ref lineRenderers, "asteroidLineRenderer", 0.08f);
                _points.Clear();
            }

            foreach (GameObject go in lineRenderers)
            {
                go.GetComponent<LineRenderer>().enabled = false;
            }
        }

        /// <summary>
        /// Takes the next cached renderer, or creates a child named lineRendererName under
        /// _container when the cache is empty. It enables the renderer, gives it the shared
        /// material, colour, width and a copy of _points, then clears _points. Because the queue is
        /// consumed, the entries left with the caller are the renderers not used in this pass.
        /// </summary>
        private GameObject initLineRenderer(ref Queue<GameObject> lineRenderersCache, string lineRendererName, float width)
        {
            if (0 == lineRenderersCache.Count)
            {
                GameObject go = AppFactory.createEmptyGameObject(lineRendererName, _container.transform);
                go.AddComponent<LineRenderer>();
                lineRenderersCache.Enqueue(go);
            }
            LineRenderer lr = lineRenderersCache.Dequeue().GetComponent<LineRenderer>();
            lr.enabled = true;
            lr.material = _material;
            lr.SetColors(_color, _color);
            lr.SetWidth(width, width);
            lr.SetVertexCount(_points.Count);
            for (int i = 0; i < _points.Count; i++)
            {
                lr.SetPosition(i, _points[i]);
            }
            _points.Clear();

            
            return lr.gameObject;
        }

        /// <summary>
        /// Uses radius 14.9, the sphere on which outlines and marker bases lie.
        /// </summary>
        private void addPointInKm(float longitude, float latitude)
        {
            addPointInKm(longitude, latitude, 14.9f);
        }

        private void addPointInKm(float longitude, float latitude, float radius)
        {
            _points.Add(GeometryUtils.getSphereLocation(longitude, latitude, radius));
        }

        /// <summary>
        /// Converts the angle from radians to whole degrees, passes it through
        /// getCorrectedHalfAngle to get the label text, and records the label's world position for
        /// projection.
        /// </summary>
        private void generateLabel(Vector3 position, float angle)
        {
            angle = GeometryUtils.getCorrectedHalfAngle(Mathf.Round(angle * Mathf.Rad2Deg));
            _labelsMap.Add(createLabel(angle.ToString()), position);
        }

        /// <summary>
        /// Every label, the highlighted one included, is a child of _container and so shares the
        /// scale set in OnEnable.
        /// </summary>
        private UILabel createLabel(string value)
        {
            Transform label = AppFactory.createGameObject(_prefabLabel, _container.transform);
            GameObjectUtils.setActive(label, true);

            GameObjectUtils.setScale(label, 10f);

            var component = label.GetComponent<UILabel>();
            component.text = value;
            return component;
        }

    
        /// <summary>
        /// Makes latitude label text every 20°. Up to π the value is 90° minus the angle; beyond π
        /// it is 90° plus the angle; both go through getCorrectedHalfAngle. For example, 20° gives
        /// 70, and 200° gives 290 before correction. Angle 0 goes into both lists, angles from π on
        /// into the left list, and angles up to π into the right list.
        /// </summary>
        private void drawCircle()
        {
            for (float angle = 0f; angle < 2 * Mathf.PI; angle += angleStep)
            {
                float labelAngle = -(angle - Mathf.PI / 2f);
                if (angle > Mathf.PI)
                {
                    labelAngle = Mathf.PI - labelAngle;
                }

                int degree = (int)GeometryUtils.getCorrectedHalfAngle(Mathf.Round(labelAngle * Mathf.Rad2Deg));
                if (angle >= Mathf.PI || angle == 0f)
                {
                    _leftBorderCircleLabels.Add(createLabel(degree.ToString()));
                }

                if (angle <= Mathf.PI || angle == 0f)
                {
                    _rightBrderCircleLabels.Add(createLabel(degree.ToString()));
                }
            }
        }

        #region testShapes

        /// <summary>
        /// Appends a circle of the given radius in the XY plane to _points, one point every 20°.
        /// </summary>
        private void drawOrthoCircle(float radius)
        {
            Vector3 point;
            for (float angle = 0f; angle < 2 * Mathf.PI; angle += angleStep)
            {
                point = Vector3.zero;

                point.x = Mathf.Sin(angle) * radius;

                point.y = Mathf.Cos(angle) * radius;

                _points.Add(point);
            }
        }

        /// <summary>
        /// Appends a circle in the XZ plane at height yOffset to _points, one point every 20°, and
        /// optionally adds a label for each point from the negated angle; at 20° the point is (sin
        /// 20°·r, yOffset, cos 20°·r) and its label comes from -20°.
        /// </summary>
        private void drawHorizontalCircle(float radius, float yOffset, bool isShowLabels)
        {
            Vector3 point;
            for (float angle = 0f; angle < 2 * Mathf.PI; angle += angleStep)
            {
                point = Vector3.zero;

                point.x = Mathf.Sin(angle) * radius;
                point.y = yOffset;
                point.z = Mathf.Cos(angle) * radius;

                if (isShowLabels)
                {
                    generateLabel(point, -angle);
                }

                _points.Add(point);
            }
        }

        /// <summary>
        /// Rotates point about the Y axis by angle degrees, keeping Y; for example, (16.5, 0, 0)
        /// turned by 90° becomes (0, 0, 16.5).
        /// </summary>
        private Vector3 RotateVectorByAxis(Vector3 point, float angle)
        {
            angle = Mathf.Deg2Rad * angle;
            Vector3 result = Vector3.zero;
            result.x = point.x * Mathf.Cos(angle) - point.z * Mathf.Sin(angle);

            result.y = point.y;
            result.z = point.x * Mathf.Sin(angle) + point.z * Mathf.Cos(angle);


            return result;
        }

        #endregion
    }
}
