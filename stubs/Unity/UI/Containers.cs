// Stands in for UnityEngine.UI's ScrollRect and layout groups (plain containers), LoopScrollRect's
// LoopVerticalScrollRect and UI Extensions' VerticalScrollSnap.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition = 1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    // A window of rowCount rows cloned from prefab under content; row k shows cell first+k and is
    // told so through SendMessage("ScrollCellIndex", index). The window stops at the list's end, as
    // a clamped scroll does; rows past totalCount are inactive.
    public class LoopVerticalScrollRect : UIBehaviour
    {
        public GameObject prefab;
        public RectTransform content;
        public int rowCount = 8;
        public int totalCount;
        private readonly List<GameObject> _rows = new List<GameObject>();
        private readonly List<int> _cells = new List<int>();

        // Every row is given its cell again, as the real one does.
        public void RefillCells(int offset = 0)
        {
            for (var i = 0; i < _cells.Count; i++) _cells[i] = -1;
            Fill(offset);
        }

        // Brings the cell to the top at once; rows that stay in view keep their cell.
        public void SrollToCell(int index, float speed) => Fill(index);

        private void Fill(int first)
        {
            while (_rows.Count < rowCount)
            {
                _rows.Add(Instantiate(prefab, content));
                _cells.Add(-1);
            }
            first = Mathf.Clamp(first, 0, Mathf.Max(0, totalCount - rowCount));
            for (var i = 0; i < _rows.Count; i++)
            {
                if (_cells[i] < first || _cells[i] >= Mathf.Min(first + rowCount, totalCount)) _cells[i] = -1;
            }
            for (var k = 0; k < rowCount; k++)
            {
                var cell = first + k;
                var i = _cells.IndexOf(cell);
                if (i < 0) i = _cells.IndexOf(-1);
                _rows[i].transform.SetSiblingIndex(k);
                if (cell >= totalCount)
                {
                    _rows[i].SetActive(false);
                    _cells[i] = -2;
                }
                else if (_cells[i] != cell)
                {
                    _cells[i] = cell;
                    _rows[i].SetActive(true);
                    _rows[i].SendMessage("ScrollCellIndex", cell);
                }
            }
            for (var i = 0; i < _cells.Count; i++) if (_cells[i] == -2) _cells[i] = -1;
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    // The pages are the children of the content of the ScrollRect on the same object; GoToScreen
    // moves at once and raises the page-changed event.
    public class VerticalScrollSnap : UIBehaviour
    {
        public class SelectionPageChangedEvent : UnityEvent<int> { }

        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        public int CurrentPage { get; private set; }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= GetComponent<ScrollRect>().content.childCount || screenIndex == CurrentPage) return;
            CurrentPage = screenIndex;
            OnSelectionPageChangedEvent.Invoke(screenIndex);
        }
    }
}
