/*
 * Extends GridLayoutGroup to recompute cellSize from its own RectTransform before every layout
 * calculation and set pass. With a fixed column count, the cells share the inner width. With a
 * fixed row count, they share the inner height. In both cases the other dimension keeps the
 * width-to-height ratio of the current cellSize. With the Flexible constraint, cellSize is left
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI
{
    public class ResizedGridLayoutGroup : GridLayoutGroup
    {
        private RectTransform _transform;
        private RectTransform transform
        {
            get
            {
                if(_transform == null)
                {
                    _transform = base.transform as RectTransform;
                }
                return _transform;
            }
        }
        
        public override void CalculateLayoutInputHorizontal()
        {
            Resize();
            base.CalculateLayoutInputHorizontal();
        }

        public override void CalculateLayoutInputVertical()
        {
            Resize();
            base.CalculateLayoutInputVertical();
        }

        public override void SetLayoutHorizontal()
        {
            Resize();
            base.SetLayoutHorizontal();
        }

        public override void SetLayoutVertical()
        {
            Resize();
            base.SetLayoutVertical();
        }
        
        public void Resize()
        {
            switch (constraint)
            {
                case Constraint.FixedColumnCount:
                    // Example: a width of 500, padding of 10 + 10, 3 columns and spacing of 20
                    // give (480 − 40) / 3 ≈ 146.7. A cellSize of 100×150 then becomes about
                    // 146.7×220.
                    float width = transform.GetWidth() - (padding.left + padding.right);
                    // A count of zero or less skips the division, so one cell takes the whole
                    // inner width.
                    if(constraintCount > 0)
                    {
                        width = (width - ((constraintCount - 1) * spacing.x)) / constraintCount;
                    }
                    float h = 0f;
                    // A zero width yields a height of 0 instead of dividing by zero, and the ratio
                    // cannot be recovered afterward.
                    if(cellSize.x != 0)
                    {
                        h = (cellSize.y / cellSize.x) * width;
                    }
                    cellSize = new Vector2(width, h);
                    break;
                case Constraint.FixedRowCount:
                    float height = transform.GetHeight() - (padding.top + padding.bottom);
                    if(constraintCount > 0)
                    {
                        height = (height - ((constraintCount - 1) * spacing.y)) / constraintCount;
                    }
                    float w = 0f;
                    if(cellSize.y != 0)
                    {
                        w = (cellSize.x / cellSize.y) * height;
                    }
                    cellSize = new Vector2(w, height);
                    break;
            }
        }
    }
}
