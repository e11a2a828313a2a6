/*
 * Progress view of the loading screens. TotalProgress runs from 0 to 1: the login scene fills its
 * first half while the configs download, LoadingSceneController the second half while a scene
 * loads. _visualProgress follows it smoothly and the view shows it as a bar and a percentage.
 */
using UnityEngine;

public class LoadingSceneView : MonoBehaviour
{
    public static float TotalProgress;

    public static IndissolubleNumber _visualProgress = new IndissolubleNumber(1.22f, 0, 0.01f);

    [SerializeField]
    private Transform _progressBar;

    [SerializeField]
    private UILabel _progressLabel;

    private void Update()
    {
        if (TotalProgress > _visualProgress.FloatValue)
        {
            _visualProgress.SetTargetValue(TotalProgress);
        }
        _visualProgress.Update();

        float shown = _visualProgress.FloatValue;
        if (null != _progressBar)
        {
            _progressBar.localScale = new Vector3(shown, 1f, 1f);
        }
        if (null != _progressLabel)
        {
            _progressLabel.text = string.Format("{0}%", Mathf.RoundToInt(shown * 100));
        }
    }
}
