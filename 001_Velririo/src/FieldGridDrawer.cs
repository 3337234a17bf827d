/*
 * Builds a flat, checkered board of quads, one per cell of a FieldGrid, under this object, and
 * labels each quad with a TextMesh showing that cell's value. CreateFieldGridVisualization must
 * run first, because UpdateValues reads the grid and view arrays that are only assigned at the end
 * of creation. Instance finds the drawer lazily and drops the cached reference once its object is
 * inactive.
 */
using UnityEngine;
using System;

public class FieldGridDrawer : MonoBehaviour
{

	private static FieldGridDrawer m_instance;
	private GameObject[,] m_gridView;
	private FieldGrid m_fieldGrid;
	
	public static FieldGridDrawer Instance {
		get {
			// An inactive cached instance makes this call return null, and the next call searches
			// the scene again.
			if(m_instance == null) {
				m_instance = GameObject.FindObjectOfType(typeof(FieldGridDrawer)) as FieldGridDrawer;
			}
			else if(!m_instance.gameObject.activeInHierarchy) {
				m_instance = null;
			}
			return m_instance;
		}
	}
	
	public void UpdateValues() {
		for(int i = 0; i < m_fieldGrid.GridLimits.x; ++i)
		{
			for(int j = 0; j < m_fieldGrid.GridLimits.y; ++j) {
				m_gridView[i, j].GetComponentInChildren<TextMesh>().text = m_fieldGrid[i,j].ToString();
			}
		}
	}
	
	public void CreateFieldGridVisualization(FieldGrid p_grid) {
		// The board is built only once, so later calls with another grid are ignored.
		if(m_gridView != null) {
			return;
		}
		Vector3 boundaries = p_grid.WorldLimits[1] - p_grid.WorldLimits[0];
		Vector2 gridSize = p_grid.GridLimits;
		GameObject[,] tempView = new GameObject[(int)gridSize.x, (int)gridSize.y];
		Vector3 fixShift = p_grid.WorldLimits[0];
		
		// Each world extent is divided by the cell count, e.g. a 20-unit x extent over 10 cells
		// gives 2-unit cells; the y scale stays 1.
		Vector3 cellSize = new Vector3(boundaries.x / gridSize.x, 1, boundaries.z / gridSize.y);
		
		// The root sits at the centre of the first cell and is scaled by cellSize, so integer
		// local positions land on cell centres: with WorldLimits[0].x = -10 and 2-unit cells, the
		// root is at x = -9 and cell 3 is at -9 + 3*2 = -3.
		Vector3 gridPosition = new Vector3(fixShift.x + cellSize.x/2, 0.25f, fixShift.z + cellSize.z/2);
		GameObject root = this.gameObject;		
		root.transform.position = gridPosition;
		root.transform.localScale = cellSize;
		
		Font font = Resources.Load("Fonts/Arial") as Font;
		
		for(int i = 0; i < gridSize.x; ++i)
		{
			for(int j = 0; j < gridSize.y; ++j)
			{
				GameObject square = GameObject.CreatePrimitive(PrimitiveType.Quad);
				
				GameObject text = new GameObject();
				text.transform.parent = square.transform;
				text.transform.localPosition = Vector3.zero;
				// This shrinks the size-100 glyphs to fit the unit quad.
				text.transform.localScale = new Vector3(0.01f, 0.01f, 1);
				text.name = "Text Mesh";
				TextMesh tm = text.AddComponent<TextMesh>();
				tm.font = font;
				tm.fontSize = 100;
				tm.renderer.material = font.material;
				tm.color = Color.white;
				tm.text = "0";
				
				Vector3 position = new Vector3(i,0, j);
				// Turning 90 degrees about x lays the quad flat in the x-z plane, facing up.
				Quaternion rotation = Quaternion.Euler(new Vector3(90,0,0));
				Vector3 scale = Vector3.one;
				
				// Removes the quad's default collider so the cells take no part in physics.
				UnityEngine.Object.Destroy(square.collider);
				square.transform.parent = root.transform;
				square.transform.localPosition = position;
				square.transform.rotation = rotation;
				square.transform.localScale= scale;
				
				square.name = "Cell ["+i+","+j+"]";
				square.renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
				// The colour alternates with the parity of i+j, which gives the checker pattern.
				square.renderer.material.color = (i+j) % 2 == 0 ? Color.blue : Color.cyan;
				tempView[i,j] = square;
			}
		}
		
		// Both fields are set only after every cell exists, which is what UpdateValues relies on.
		m_gridView = tempView;
		m_fieldGrid = p_grid;
	}
	
	
}
