/*
 * Awake takes the ScrollRect on the same object, its content as the page container, and the
 * object's rect. GetPageforPosition and IsRectSettledOnaPage map a content x to a clamped page and
 * test whether it sits exactly on one. NextScreen, PreviousScreen and GoToScreen check the range,
 * clear _settled and hand LerpToPage a target with _lerp set. Drag events clear _lerp again, so a
 * drag takes over from a running lerp. _lerp_target, _lerp and _settled are left for the code that
 * moves the content.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Paging for a ScrollRect whose content holds the pages side by side, _childSize apart, page 0
    /// at _scrollStartPosition. Moving to a page lerps the content there; the derived class runs the lerp.
    /// </summary>
    public class ScrollSnapBase : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        internal Rect panelDimensions;
        internal RectTransform _screensContainer;
        internal bool _isVertical;
        internal int _screens = 1;
        internal float _scrollStartPosition;
        internal float _childSize;
        internal Vector2 _childAnchorPoint;
        internal ScrollRect _scroll_rect;
        internal Vector3 _lerp_target;
        internal bool _lerp;
        internal bool _pointerDown = false;
        internal bool _settled = true;
        internal Vector3 _startPosition = new Vector3();
        internal int _currentPage;

        public int StartingScreen = 0;
        public float PageStep = 1;
        public RectTransform MaskArea;
        public float transitionSpeed = 7.5f;
        public bool UseFastSwipe = false;
        public int FastSwipeThreshold = 100;
        public int SwipeVelocityThreshold = 200;
        public bool JumpOnEnable = true;
        public bool RestartOnEnable = false;

        public int CurrentPage
        {
            get { return _currentPage; }
            internal set { _currentPage = value; }
        }

        void Awake()
        {
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
            _screensContainer = _scroll_rect.content;
            panelDimensions = gameObject.GetComponent<RectTransform>().rect;
        }

        internal void InitialiseChildObjectsFromScene()
        {
            // childCount includes inactive children, so pages hidden by UpdateVisible still count.
            _screens = _screensContainer.childCount;
        }

        /// <summary>Shows the pages that reach into MaskArea's width, a page's width either side of the centre, and hides the rest.</summary>
        internal void UpdateVisible()
        {
            // Needs MaskArea assigned. Example: a 1920-wide mask and 1200-wide pages give a reach
            // of 2160. A page whose content offset plus own x comes to 2400 is hidden.
            float reach = MaskArea.rect.width / 2 + _childSize;
            for (int i = 0; i < _screensContainer.childCount; i++)
            {
                float x = _screensContainer.GetChild(i).localPosition.x + _screensContainer.localPosition.x;
                _screensContainer.GetChild(i).gameObject.SetActive(Mathf.Abs(x) < reach);
            }
        }

        internal int GetPageforPosition(Vector3 pos)
        {
            // Example: with a start of 0 and _childSize 1200, x -1900 gives 1.58, page 2; x 500
            // gives -0.42, page 0. With _screens at 0, the clamp order yields 0 for a negative
            // page and -1 otherwise.
            int page = Mathf.RoundToInt((_scrollStartPosition - pos.x) / _childSize);
            return page < 0 ? 0 : page > _screens - 1 ? _screens - 1 : page;
        }

        internal bool IsRectSettledOnaPage(Vector3 pos)
        {
            // Exact float equality: x -2400 is settled on page 2 but -2399.9 is not. Any x beyond
            // either end fails, because the page is clamped.
            return pos.x == _scrollStartPosition - GetPageforPosition(pos) * _childSize;
        }

        void LerpToPage(int page)
        {
            _currentPage = page;
            _lerp_target = new Vector3(_scrollStartPosition - page * _childSize, _screensContainer.localPosition.y, _screensContainer.localPosition.z);
            // Zeroing the velocity stops the ScrollRect's inertia from moving the content while
            // the lerp runs.
            _scroll_rect.velocity = Vector2.zero;
            _lerp = true;
            OnCurrentScreenChange(page);
        }

        public void ScrollToClosestElement()
        {
            LerpToPage(GetPageforPosition(_screensContainer.localPosition));
        }

        public void NextScreen()
        {
            // At the last page the call does nothing, and _settled keeps its value.
            if (_currentPage < _screens - 1)
            {
                StartScreenChange();
                LerpToPage(_currentPage + 1);
            }
        }

        public void PreviousScreen()
        {
            if (_currentPage > 0)
            {
                StartScreenChange();
                LerpToPage(_currentPage - 1);
            }
        }

        public void GoToScreen(int screenIndex)
        {
            // Out-of-range indices are ignored; with 12 pages only 0 to 11 move.
            if (screenIndex <= _screens - 1 && screenIndex >= 0)
            {
                StartScreenChange();
                LerpToPage(screenIndex);
            }
        }

        internal void StartScreenChange()
        {
            _settled = false;
        }

        internal void EndScreenChange()
        {
            _settled = true;
            // _currentPage keeps its value; only the settled flag changes.
            OnCurrentScreenChange(_currentPage);
        }

        internal void OnCurrentScreenChange(int currentScreen)
        {
            _currentPage = currentScreen;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _pointerDown = true;
            _lerp = false;
            // Records where the content was when the drag began.
            _startPosition = _screensContainer.localPosition;
            StartScreenChange();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Cleared on every drag event, so a lerp started during a drag stops at the next one.
            _lerp = false;
        }
    }
}
