/*
 * Shrinks a grid layout's cell width and horizontal spacing in proportion when the grid is wider
 * than its parent, and restores the starting sizes when it fits. The work runs only on frames
 * where the parent's width has changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridScaler : MonoBehaviour
{
    [SerializeField]
    private GridLayoutGroup _grid;

    [SerializeField]
    private int _spacing;

    [SerializeField]
    private int _gridMaxCellSize;

    [SerializeField]
    private RectTransform _rectTransform;

    [SerializeField]
    private RectTransform _parentRect;

    private float _maxCellSize;
    private float _maxSpacingX;
    private float _maxSpacingY;
    private float _evaluatedParentWidth;

    void Start () {
        // The sizes at Start are taken as the largest cell width and spacing; every later scaling
        // starts from these.
        _maxCellSize = _grid.cellSize.x;
        _maxSpacingX = _grid.spacing.x;
        _maxSpacingY = _grid.spacing.y;
	}
	
	void Update () {
        // _evaluatedParentWidth starts at 0, so the first frame with a non-zero parent width
        // always runs a check.
        if (_evaluatedParentWidth != _parentRect.rect.width)
        {
            if (_rectTransform.rect.width > _parentRect.rect.width)
            {
                // Example: a parent 600 wide and a grid 800 wide give 0.75, so a starting cell 100
                // wide becomes 75. Only the x values change.
                var dif = _parentRect.rect.width / _rectTransform.rect.width;
                _grid.cellSize = new Vector2(_maxCellSize * dif, _grid.cellSize.y);
                _grid.spacing = new Vector2(_maxSpacingX * dif, _grid.spacing.y);
                _evaluatedParentWidth = _parentRect.rect.width;
            }
            else if (_rectTransform.rect.width <= _parentRect.rect.width)
            {
                _grid.cellSize = new Vector2(_maxCellSize, _grid.cellSize.y);
                _grid.spacing = new Vector2(_maxSpacingX, _grid.spacing.y);
                _evaluatedParentWidth = _parentRect.rect.width;
            }
        }
    }
}
