using UnityEngine;

namespace Velririo.Prototype
{
	/// <summary>
	/// Singleton that draws one quad per grid cell under GridViewParent. If none is in the scene,
	/// it creates one that survives scene loads.
	/// </summary>
	public class PrototypeFieldGridDrawer : MonoBehaviour
	{

		private static PrototypeFieldGridDrawer m_instance;

		public GameObject GridViewParent;

		private GameObject[,] m_gridView;

		public static PrototypeFieldGridDrawer Instance
		{
			get
			{
				if(m_instance == null)
				{
					m_instance = FindObjectOfType(typeof(PrototypeFieldGridDrawer)) as PrototypeFieldGridDrawer;
					if (m_instance == null)
					{
						GameObject obj = new GameObject("_FieldGridDrawer");
						DontDestroyOnLoad(obj);
						m_instance = obj.AddComponent<PrototypeFieldGridDrawer>();
					}
				}

				return m_instance;
			}
		}

		private void Awake()
		{
			CreateFieldGridVisualization();
		}

		private void Start()
		{
		}

		private void Update()
		{
			// ColorCell subtracts from the current colour, so cells must return to white each
			// frame or they keep darkening.
			ResetVisualization();
		}

		private void LateUpdate()
		{
		}

		public void ColorCell(int p_x, int p_y, Color p_color)
		{
			// Subtracts per channel: white minus (0, 0.9, 0.9) leaves red.
			m_gridView[p_x,p_y].renderer.material.color -= p_color;
		}

		private void ResetVisualization()
		{
			foreach (GameObject obj in m_gridView)
			{
				obj.renderer.material.color = Color.white;
			}
		}

		private void CreateFieldGridVisualization()
		{
			// The size is read once, so later changes to the limits or GridLimits do not rebuild
			// the cells.
			Vector3 dims = PrototypeFieldGrid.WorldLimits[1] - PrototypeFieldGrid.WorldLimits[0];
			Vector2 grid = PrototypeFieldGrid.GridLimits;

			// Create grid
			GameObject[,] gridView = new GameObject[(int)grid.x,(int)grid.y];

			//      ¦¦¦¦
			// Cell ¦  ¦ h
			//      ¦¦¦¦
			//      w
			Vector3 gridPivot = new Vector3(0.5f, 0.5f, 0.5f);
			Vector3 cellDims = new Vector3(dims.x/grid.x, 0.0f, dims.z/grid.y);
			Vector3 cellTranslation = new Vector3(cellDims.x * gridPivot.x, cellDims.y * gridPivot.y, cellDims.z * gridPivot.z);

			// A drawer created on demand has no parent set, so its cells go under its own object.
			GameObject gridParent = GridViewParent != null ? GridViewParent : gameObject;
			// The parent sits half a cell in from the lower limit and is scaled to one cell, so child
			// (i,0,j) lands on the cell centre. For 10 × 10 cells, (2,1) is at (25,0,15), matching
			// GridToWorld.
			gridParent.transform.position = PrototypeFieldGrid.WorldLimits[0] + cellTranslation;
			gridParent.transform.localScale = cellDims;

			for (int i = 0; i < grid.x; i++)
			{
				for (int j = 0; j < grid.y; j++)
				{
					GameObject planeCell = GameObject.CreatePrimitive(PrimitiveType.Quad);
					// Only translate X and Z positions, grid is stacked on XZ plane
					Vector3 localPosition = new Vector3(i, 0, j);
					// Lays the quad flat on the XZ plane.
					Quaternion cellRotation = Quaternion.Euler(new Vector3(90.0f, 0, 0));
					// Cells must stay the same size, parent has local scale
					Vector3 localScale = Vector3.one;

					planeCell.transform.parent = gridParent.transform;
					planeCell.transform.localPosition = localPosition;
					// This sets world rotation, so the parent's rotation does not affect it.
					planeCell.transform.rotation = cellRotation;
					planeCell.transform.localScale = localScale;
					planeCell.name = "Cell [" + i + "," + j + "]";
					planeCell.renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
					planeCell.renderer.material.color = Color.white;
					gridView[i,j] = planeCell;
				}
			}

			m_gridView = gridView;
		}
	}
}
