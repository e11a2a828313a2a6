/*
 * Lays out the Oort radar as a hexagonal grid of sector views and forwards radar data to those
 * views. Init caches the background's original scale and creates the key-to-view map before
 * calling the base initialisation, and Dealloc tears both down. Each data update rebuilds the grid
 * only when the radar range has changed, then pushes sector data to the matching views by key.
 * When a press is released, the touch point is converted into hex coordinates and the sector found
 * there is sent by name to the UI message receiver.
 */
namespace AstroLords.UI.Oort
{
	using System.Collections.Generic;

	using AstroLords.Domain.OortCloud;

	using UnityEngine;

	public class RadarDataObserver : BaseDataTypeObserverBehaviour<RadarInfo>
	{
		[SerializeField]
		private Transform _prefab;
		[SerializeField]
		private Transform _radarBack;
		[SerializeField]
		private Transform _hexContainer;
		[SerializeField]
		private string _functionName;
		
		/// <summary>
		/// Original background scale; buildRadar multiplies this cached value, so repeated rebuilds
		/// do not compound the scale.
		/// </summary>
		private Vector3 _localScaleRadarBack;
		/// <summary>
		/// Range the grid was last built for; it starts at 0, so the first non-null data with a
		/// nonzero range triggers a build.
		/// </summary>
		private int _radarRadius;
		/// <summary>
		/// Sector views keyed by OortUtils.keyBySector; views are kept across rebuilds and only
		/// deactivated, so shrinking and regrowing the radar reuses them.
		/// </summary>
		private Dictionary<string, BaseObserverBehaviour> _sectorsMap;
		
		public static RadarDataObserver Instance {get; private set;}
		
		public override void Init()
		{
			_localScaleRadarBack = _radarBack.localScale;
			_sectorsMap = new Dictionary<string, BaseObserverBehaviour>();
			
			base.Init();
			
			Instance = this;
		}

		public override void Dealloc()
		{
			Instance = null;
			
			_sectorsMap.Clear();
			_sectorsMap = null;
			
			base.Dealloc();
		}
		
		protected override void DataHasChanged(string key, RadarInfo data)
		{
			base.DataHasChanged(key, data);

			if (data == null)
			{
				return;
			}

			if (_radarRadius != data.radarRange)
			{
				buildRadar(data.radarRange);
			}

			BaseObserverBehaviour si;

			// A full data change refreshes every sector; otherwise only the sectors reported as
			// changed are pushed.
			IEnumerable<RadarSectorInfo> sectors = (IsDataChanged) ? data.sectors : data.getChangedSectors;

			foreach (RadarSectorInfo sector in sectors)
			{
				// Sectors with no view in the grid, such as those outside the built range, are
				// skipped.
				if (!_sectorsMap.ContainsKey(OortUtils.keyBySector(sector)))
				{
					continue;
				}

				si = _sectorsMap[OortUtils.keyBySector(sector)];
				si.DataChanged(si.Key, sector);
			}

			// Dragging the radar is allowed only from range 4 up.
			GetComponent<UIDragObject>().enabled = data.radarRange >= 4;
		}

		/// <summary>
		/// Every cached view is hidden first, then the cells for the new radius are created or
		/// reused and shown. Row 0 has 2r+1 cells, each further row has one fewer, and j = -1 and 1
		/// mirror those rows below and above. For r = 1, row 0 gives columns -1, 0 and 1, and row 1
		/// gives columns -1 and 0 at sector rows -1 and 1: seven hexes in all.
		/// </summary>
		private void buildRadar(int radarRadius)
		{
			foreach (var value in _sectorsMap.Values)
			{
				GameObjectUtils.setActive(value.gameObject, false);	
			}

			_radarRadius = radarRadius;

			// The template is shown only while cells are cloned from it and is hidden again after
			// the loop.
			GameObjectUtils.setActive(_prefab, true);
			GameObjectUtils.setActive(_radarBack, true);
			
			float hor_space = OortConstants.kHexSize.x / 2;
			int row_len = radarRadius * 2 + 2, col, start, counter = 0;
			Transform t;
			for (int row = 0; row < radarRadius + 1; ++row)
			{				
				// row_len starts one above 2r+1, so this decrement yields 2r+1 for row 0.
				--row_len;
				
				start = row == 0 ? 0 : -1;
				int end = row == 0 ? 0 : 1;

				for (int i = 0; i < row_len; ++i)
				{
					for (int j = start; j <= end; j += 2)
					{
						// Columns are centred on zero: ceil(-1.5) = -1 gives -1..1 for a 3-cell
						// row, and ceil(-2) = -2 gives -2..1 for a 4-cell row.
						col = Mathf.CeilToInt(-row_len * 0.5f) + i;
						
						int sectorRow = row * j;
						
						if (!_sectorsMap.ContainsKey(OortUtils.keyBySector(col, sectorRow)))
						{
							t = ClassUtils.Instantiate(_prefab, false) as Transform;
							t.name = string.Format("{0}_{1}", sectorRow, col);
							t.parent = _hexContainer;
							t.localScale = Vector3.one;
							_sectorsMap.Add(OortUtils.keyBySector(col, sectorRow), t.GetComponent<BaseObserverBehaviour>());
						}
						t = _sectorsMap[OortUtils.keyBySector(col, sectorRow)].transform;
						counter++;
						
						// Each row shifts right by half a hex per step, which keeps every row's
						// midpoint at (r+1) hex widths, so shorter rows sit between the cells of
						// the row beside them.
						t.localPosition = new Vector3(hor_space * row + (i + 1) * OortConstants.kHexSize.x,
						                              j * row * OortConstants.kHexSize.y, 0);
						
						GameObjectUtils.setActive(t.gameObject, true);
					}
				}
			}

			GameObjectUtils.setActive(_prefab, false);

			// Shifting left by (r+1) hex widths moves the common midpoint of the rows to the
			// container's origin.
			_hexContainer.localPosition = new Vector3(-1 * (OortConstants.kHexSize.x * (radarRadius + 1)),
			                                          transform.position.y, 10f);

			_radarBack.localPosition = new Vector3(OortConstants.kHexSize.x * (radarRadius + 1),
			                                       transform.position.y, 0f);

			// The background and the collider both scale to 2r times the cached original.
			_radarBack.localScale = _localScaleRadarBack * 2 * radarRadius;
			((BoxCollider)collider).size = _localScaleRadarBack * 2 * radarRadius;
		}

		/// <summary>
		/// Picks a sector on the release of a press, and only while this component is enabled.
		/// </summary>
		private void OnPress(bool isPressed)
		{
			if (enabled && !isPressed)
			{
				Send();
			}
		}

		private void Send()
		{
			if (GetData == null)
			{
				return;
			}

			// One hex size in world units is converted to pixels as the difference of two
			// projected points.
			Vector3 hexSize = new Vector3(OortConstants.kHexSize.x * transform.lossyScale.x,
			                              OortConstants.kHexSize.y * transform.lossyScale.y, 0f);
			hexSize = UICamera.currentCamera.WorldToScreenPoint(hexSize) 
					- UICamera.currentCamera.WorldToScreenPoint(Vector3.zero);

			Vector3 center = collider.bounds.center;
			// The bounds centre is projected at the radar's depth from the camera.
			center.z = Mathf.Abs(transform.position.z - UICamera.currentCamera.transform.position.z);
			center = UICamera.currentCamera.WorldToScreenPoint(center);

			Vector2 offset = UICamera.currentTouch.pos;
			offset.x -= center.x;
			offset.y -= center.y;

			// Rounds the vertical pixel offset to the nearest row: with a hex height of 34, an
			// offset of 20 gives floor(37/34) = 1.
			offset.y = Mathf.Floor((offset.y + hexSize.y * .5f) / hexSize.y);

			// Even rows get a half-hex shift before flooring. With a hex width of 40, an x offset
			// of 10 on row 0 gives floor(30/40) = 0, while an x offset of 50 on row 1 gives
			// floor(50/40) = 1.
			float x = (offset.y % 2 == 0) ? hexSize.x * .5f : 0f;
			offset.x = Mathf.Floor((offset.x + x) / hexSize.x);

			RadarSectorInfo rsi = GetData.getSectorByCoord(offset);

			if (rsi == null)
			{
				return;
			}

			// Without a configured function name or a receiver, the picked sector is dropped.
			if (string.IsNullOrEmpty(_functionName) || AppFacade.UiSendMessageReceiver == null)
			{
				return;
			}

			AppFacade.UiSendMessageReceiver.SendMessage(_functionName,
			                                            rsi,
			                                            SendMessageOptions.DontRequireReceiver);
		}
	}
}
