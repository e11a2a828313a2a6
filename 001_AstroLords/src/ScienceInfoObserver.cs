/*
 * Draws one science node: its level text, name, color state, pause and active markers, and the
 * connector graphics to its requirements. Init takes the drag controller, view and factory from
 * ScienceModel, subscribes to event changes, then pushes the current data through DataHasChanged.
 * DataHasChanged ignores calls until Init has filled _lblLevels. A completion event whose science
 * matches this node's name plays a shake, arrow and particle animation. Connector objects are
 * created through the factory and kept in _trConnections, which only grows; unused ones are
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Science;
using AstroLords.Services;
using AstroLords.Tutorial;
using LinqTools;
using UnityEngine;

public class ScienceInfoObserver : BaseDataTypeObserverBehaviour<BaseScienceInfo>
{
    /// <summary>
    /// Set on nodes that preview the next level, which shows level + 1.
    /// </summary>
    [SerializeField] private bool _isNextLevel;
    [SerializeField] private UILabel _lblName;
    [SerializeField] private Transform _trConnectionPrefab;

    /// <summary>
    /// Color whose child object is currently shown. It starts as Blue, so the first change turns
    /// off the "blue" child.
    /// </summary>
    private ScienceColor _color;
    [SerializeField] private GameObject _pauseIcon;
    [SerializeField] private GameObject _activeBack;
    
    /// <summary>
    /// Serialized, but Init replaces it with an empty list.
    /// </summary>
    [SerializeField] private List<Transform> _trConnections;

    [SerializeField] private GameObject _completeParticle;
    [SerializeField] private GameObject _completeArrows;

    /// <summary>
    /// Every UILabel under the node, found in Init. A null value marks that Init has not run.
    /// </summary>
    private UILabel[] _lblLevels;
    private AppFactory _factory;

    public override void Init()
    {
        base.Init();
        ScienceModel model = getModel<ScienceModel>();

        DragDropSlotItem dragDropSlotItem = GetComponent<DragDropSlotItem>();
        if (null != dragDropSlotItem)
        {
            dragDropSlotItem.dragDropController = model.dragDropController;
            dragDropSlotItem.view = model.view;
        }

        EventService.OnEventsChange += OnEventRecieve;
        _factory = model.factory;
        _color = ScienceColor.Blue;
        _lblLevels = gameObject.GetComponentsInChildren<UILabel>();
        _trConnections = new List<Transform>();
        // Runs the first refresh now that the labels and factory exist.
        DataChanged(Key, Data);
    }

    private void OnEventRecieve()
    {
        // Only the newest event is looked at. Other event types are ignored.
        var scienceEventInfo = EventService.instance.Events.First() as ScienceEventInfo;
        if (scienceEventInfo == null)
        {
            return;
        }
        // The animation plays only for a matching learned science, not a queue entry, and only
        // while the node is active in the hierarchy, where coroutines can run.
        if (scienceEventInfo != null && scienceEventInfo.scienceItem != null &&
            GetData != null && gameObject != null && scienceEventInfo.scienceItem.name == GetData.name &&
            !(GetData is ScienceQueueInfo)
            && gameObject.activeInHierarchy)
        {
            StartCoroutine(CompleteAnimation());
        }
    }

    public override void Dealloc()
    {
        _factory = null;
        base.Dealloc();
        EventService.OnEventsChange -= OnEventRecieve;
    }

    protected override void DataHasChanged(string key, BaseScienceInfo data)
    {
        base.DataHasChanged(key, data);

        if (data == null || null == _lblLevels)
        {
            return;
        }

        // Example: level 3 of maxLevel 5 shows "3/5", or "4/5" when _isNextLevel is set.
        int level = _isNextLevel ? data.level + 1 : data.level;

        foreach (UILabel lblLevel in _lblLevels)
        {
            lblLevel.text = string.Format("{0}/{1}", level, data.maxLevel);
        }

        // The name is set after the level loop. If _lblName is among the child labels, it ends up
        // with the name and not the level text.
        if (_lblName != null)
        {
            _lblName.text = AstroLordsLocalization.getFormat("sciences_{0}_title", data.name);
        }

        handleState(data);
        handleConnection(data);

        if (gameObject.GetComponent<TutorialButtonControl>() != null)
        {
            gameObject.GetComponent<TutorialButtonControl>().Name = data.name;
        }
        if (data is ScienceInfo && _pauseIcon != null && _activeBack != null)
        {
            _pauseIcon.SetActive((data as ScienceInfo).state == ScienceState.SUSPENDED);
            _activeBack.SetActive((data as ScienceInfo).state == ScienceState.PROGRESSING);
        }
    }

    private void handleConnection(BaseScienceInfo data)
    {
        // Only learned sciences have connections. Queue entries and nodes without a connector
        // prefab skip this step.
        if (null == _trConnectionPrefab || !(data is ScienceInfo))
        {
            return;
        }

        ScienceInfo science = data as ScienceInfo;
        int cacheCount = _trConnections.Count;
        // Connectors are created only for requirements beyond those already cached. They are
        // parented next to this node.
        for (int i = cacheCount; i < science.requirements.Count; i++)
        {
            _trConnections.Add(_factory.createPrefab(_trConnectionPrefab, transform.parent));
        }

        int requirementIndex = 0;
        bool setActive;

        foreach (Transform trConnection in _trConnections)
        {
            // A connector shows only while the science is linked and has a requirement at this
            // index. Extra cached connectors are hidden.
            setActive = science.isLinked && (requirementIndex + 1 <= science.requirements.Count);
            trConnection.gameObject.SetActive(setActive);

            if (!setActive)
            {
                continue;
            }

            Vector2 source = science.position;

            // A requirement on another science tab is drawn toward that tab's button, found by
            // name "TabBtn" plus the type. The index still advances whether or not the button is
            // found.
            if (science.requirements[requirementIndex].type != science.type)
            {
                Transform trAnotherScienceTab = transform.parent.parent.parent.recursiveChildByName("TabBtn" + science.requirements[requirementIndex].type);
                if (null != trAnotherScienceTab)
                {
                    trConnection.position = (Vector2.Lerp(transform.position, trAnotherScienceTab.position, 0.5f));

                    trConnection.setLocalZPosition(0.5f);

                    Transform trRocket = trConnection.firstChildInObject();
                    // Base length of the rocket child: its measured y size divided by its local y
                    // scale. Dividing the node-to-tab distance by it gives the y scale that
                    // stretches the rocket across that gap.
                    float defaultSize = trRocket.getScaleByObject().y / trRocket.localScale.y;
                    trRocket.setYScale(Vector2.Distance(transform.position, trAnotherScienceTab.position) / defaultSize);

                    trConnection.setLocalZRotate(VectorUtils.angle(transform.position, trAnotherScienceTab.position) - 90);
                }

                ++requirementIndex;
                continue;
            }

            Vector2 destination = science.requirements[requirementIndex].position;

            // Swaps source and destination with sums, so on a shared row the source lies to the
            // right. Example: source (1,2), destination (3,2) becomes source (3,2), destination
            // (1,2).
            if (source.y == destination.y && source.x < destination.x)
            {
                destination += source;
                source = destination - source;
                destination -= source;
            }

            // Measured on the unswapped positions. Only neighbors one grid step away are drawn, so
            // diagonals at about 1.41 are hidden, as are neighbors one step above. Hidden
            // connectors skip the index increment.
            float distance = (science.requirements[requirementIndex].position - science.position).magnitude;
            if (distance > 1 || distance == 1 && destination.y > source.y)
            {
                trConnection.gameObject.SetActive(false);
                continue;
            }

            // For the connectors that pass the check, source is right of or below destination, so
            // this is their midpoint. Example: (2,1) and (2,0) give (0,0.5) + (2,0) = (2,0.5). The
            // result is then scaled into item units and offset.
            Vector2 localPos = (source -destination) * 0.5f;
            localPos += Vector2.Min(source, destination);

            trConnection.localPosition = ScienceConstants.scienceItemOffset + Vector2.Scale(localPos, ScienceConstants.scienceItemSize);

            float localRotation = VectorUtils.angle(source, destination);

            trConnection.setLocalZRotate(localRotation - 90);

            ++requirementIndex;
        }
    }

    private void handleState(BaseScienceInfo data)
    {
        ScienceColor newColor = colorByData(data);
        if (_color == newColor)
        {
            return;
        }

        // Color child objects are named after the lowercased enum value. Exactly one of them is
        // kept on.
        gameObject.recursiveChildByName(_color.ToString().ToLower()).SetActive(false);
        gameObject.recursiveChildByName(newColor.ToString().ToLower()).SetActive(true);

        _color = newColor;
    }

    private ScienceColor colorByData(BaseScienceInfo data)
    {
        // Queue entries are colored by the science they wrap.
        ScienceInfo science = data is ScienceQueueInfo ? (data as ScienceQueueInfo).science : data as ScienceInfo;

        // The order of checks decides overlaps. A closed science is blue whatever its state, and
        // an activated science with an open link is green before the link check makes other
        // sciences grey.
        if (science.isClosed)
        {
            return ScienceColor.Blue;
        }
        if (science.state == ScienceState.ACTIVATED && science.isLinkOpen)
        {
            return ScienceColor.Green;
        }
        if (!science.isLinkOpen)
        {
            return ScienceColor.Grey;
        }
        if (science.state == ScienceState.NOT_INITIALIZED)
        {
            return ScienceColor.GlowOrange;
        }
        if (science.state == ScienceState.SUSPENDED)
        {
            return ScienceColor.Orange;
        }
        if (science.state == ScienceState.COMPLETED)
        {
            return ScienceColor.Pink;
        }
        if (!science.isActivated)
        {
            return ScienceColor.Pink;
        }
        return ScienceColor.Green;
    }

    private IEnumerator CompleteAnimation()
    {
        // Only the particle prefab is checked. The arrows object is used as given.
        if ((_completeParticle == null))
        {
            yield break;
        }
        yield return CompleteAnimation(gameObject, _completeArrows, _completeParticle);
    }

    /// <summary>
    /// Shakes the parent and scales the arrows in from five times their size. It then spawns the
    /// particles as a child, waits one second, hides the arrows and destroys the particle instance.
    /// </summary>
    public static IEnumerator CompleteAnimation(GameObject parent, GameObject arrows, GameObject particlesPrefab)
    {
        iTween.ShakeScale(parent, new Vector3(0.3f, 0.3f, 0f), 1);
        arrows.SetActive(true);
        iTween.ScaleFrom(arrows, Vector3.one * 5f, 0.4f);

        GameObject particles = NGUITools.AddChild(parent, particlesPrefab);
        yield return new WaitForSeconds(1f);

        arrows.SetActive(false);
        Destroy(particles);

        yield return null;
    }
}
