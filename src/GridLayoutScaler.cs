/*
 * Scales a grid layout's cells to the screen height against the canvas reference height, because
 * the grid layout does not scale by itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutScaler : MonoBehaviour
{
    // Since the grid layout doesn't scale.
    void Start()
    {
		CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
		GridLayoutGroup gridLayout = GetComponent<GridLayoutGroup>();

		var hRatio = (float)Screen.height / canvasScaler.referenceResolution.y;

		var newSize = new Vector2(gridLayout.cellSize.x * hRatio, gridLayout.cellSize.y * hRatio);
		// The spacing shrinks by as much as the cells grow: screen 1080 over reference 720 gives
		// 1.5, 100 cells become 150, and spacing 60 becomes 10.
		var changedSize = gridLayout.cellSize - newSize;
		gridLayout.cellSize = newSize;
		gridLayout.spacing = gridLayout.spacing + changedSize;
    }
}
