/*
 * A horizontal level-selection carousel built on ScrollSnapBase and a ScrollRect. OnEnable lays
 * pages out side by side in DistributePages, which also fills tmpImages, and Unity runs it before
 * Start, which relies on that array. Each frame, Update scales each page by its distance from the
 * screen centre, keeps a shadow under each page, snaps to the nearest page when slow, and
 * publishes the current page to GameDataManager. A page that stays settled bounces repeatedly, and
 * after three bounces the carousel advances right on its own. Clicking the centred page tweens it
 * and loads the game scene; clicking a side page scrolls toward it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{	
	[RequireComponent (typeof (ScrollRect))]
	[AddComponentMenu("Layout/Extensions/Horizontal Scroll Snap")]
    public class HorizontalScrollSnap : ScrollSnapBase ,IEndDragHandler
	{
        #region Public Properties

        /// <summary>
        /// Container whose child i is the shadow image for page i, so it needs at least arrSize
        /// children.
        /// </summary>
        public GameObject tableShadows;
        public float scrollStepFloat;

        #endregion Public Properties

        #region Private vars


        /// <summary>
        /// Set to Screen.width in Start and used as the full width in the distance-based scale
        /// formula.
        /// </summary>
        private float iPageWidth;

        private float iPageWidth2;

        private float iHalfPage;

        private float iHalfWidthContainer;

        private Vector3 _vecMiddle;

        private int _iActualChild;
        private int _iNextIdx;
        private int _iPreviousIdx;

        private int backupIdx;

        private int _iLastPage;

        /// <summary>
        /// One entry per page, filled by DistributePages with each page's first child Image; the
        /// pages are assumed to be arrSize.
        /// </summary>
        private Image[] tmpImages = new Image[arrSize];

        private GameObject[] tmpPages = new GameObject[arrSize];

        /// <summary>
        /// Static, so it is already 12 when the instance arrays above are sized.
        /// </summary>
        private static int arrSize= 12;

        private static float _fMinScale = 0.4F;

        private static float _fMaxScale = 0.8F;

        /// <summary>
        /// 0.8 - 0.4 = 0.4, the extra scale a page gains as it reaches the centre.
        /// </summary>
        private static float _fScaleDiff = _fMaxScale-_fMinScale;

        private Vector3 vecMinScale = new Vector3(_fMinScale, _fMinScale, _fMinScale);

        private Vector3 vecMaxScale = new Vector3(_fMaxScale, _fMaxScale, _fMaxScale);

        private Vector3 vecMidScale = new Vector3(_fScaleDiff, _fScaleDiff, _fScaleDiff);

        /// <summary>
        /// Peak of the settle bounce, 0.9, before scaleDown returns the page to 0.8.
        /// </summary>
        private Vector3 vecBouncMax = new Vector3(_fMaxScale + .1f, _fMaxScale + .1f, _fMaxScale + .1f);

        private float _fScaleAdd;

        /// <summary>
        /// Velocity limit of 150 used by canEnable and by the slow-movement snap check in Update.
        /// </summary>
        private float trashold = 150f;

        private float MIN_SCALE = .6f;
        private float MAX_SCALE = .7f;

        private float diffX1;
        private float diffX2;
        private float diffX3;

        private float tmpPosX;
        private float tmpScale;

        private float fRealMiddlePosY;
        private float fTextureHeight;
        private float fShadowTextureH;

        #endregion Private vars

        #region Test

        public Image btn1;
        public Image btn2;
        public Image btn3;
        public Sprite sprActive;
        public Sprite sprPassive;

        public Canvas canvas;

        private bool bStartingGame;

        private float scale;

        /// <summary>
        /// Swaps the three test buttons between the active and passive sprites.
        /// </summary>
        private void enableButtons()
        {
            btn1.sprite = sprActive;
            btn2.sprite = sprActive;
            btn3.sprite = sprActive;
        }

        private void disableButtons()
        {
            btn1.sprite = sprPassive;
            btn2.sprite = sprPassive;
            btn3.sprite = sprPassive;
        }

        #endregion

        void Start()
        {
            bStartingGame = false;

            _isVertical = false;

            _childAnchorPoint = new Vector2(0, .5f);

            // With no GameDataManager the carousel opens on StartingScreen, otherwise on the last
            // page saved there.
            if (GameDataManager.instance != null)
                _currentPage =  GameDataManager.instance.iActualPage;
            else
                _currentPage = StartingScreen;

            _fScaleAdd = (_fScaleDiff) / (panelDimensions.width / 2f);

            if (GameDataManager.instance != null)
            {
                // Works only because OnEnable has already run DistributePages and filled
                // tmpImages.
                GameDataManager.instance.levelImage = tmpImages[CurrentPage].gameObject.transform.GetChild(0).GetComponent<Image>().sprite;
                GameDataManager.instance.iActualPage = CurrentPage;
            }

            panelDimensions = gameObject.GetComponent<RectTransform>().rect;

            // Relays out using the rect read just above, so page spacing matches the current panel
            // size.
            UpdateLayout();

            _vecMiddle = gameObject.GetComponent<RectTransform>().position;

            iPageWidth = Screen.width;
            iPageWidth2 = iPageWidth / 2f;
            // Combined vertical offset of the shadow container and this object, used as the
            // baseline for shadow placement.
            fRealMiddlePosY = Mathf.Abs(tableShadows.transform.localPosition.y) + Mathf.Abs(transform.localPosition.y);
           
            // Adds 40 to the texture height of the first page's image, used as the reference
            // height for all pages.
            fTextureHeight = tmpImages[0].gameObject.transform.GetChild(0).GetComponent<Image>().sprite.texture.height + 40;
            fShadowTextureH = tableShadows.transform.GetChild(0).GetComponent<Image>().mainTexture.height;

            _iLastPage = CurrentPage;

			for (int c = 0; c < arrSize; c ++)
			{
                tmpPages[c] = _screensContainer.GetChild(c).gameObject;
                
                // Only the starting page begins at full size (0.8); all others start at the
                // minimum (0.4).
                if (_currentPage == c)
                    tmpPages[c].transform.GetChild(0).gameObject.transform.localScale = vecMaxScale;
                else
                    tmpPages[c].transform.GetChild(0).gameObject.transform.localScale = vecMinScale;

                // Shadows are placed here only for the current page and its two neighbours; Update
                // moves all of them once scrolling starts.
                if (c >= CurrentPage - 1 && c <= CurrentPage + 1)
                {

                    float shadowScale = tmpImages[c].transform.localScale.x * 1.25f;
                    tableShadows.transform.GetChild(c).GetComponent<Image>().transform.localScale = tmpImages[c].transform.localScale * 1.25f;

                    float height = fTextureHeight * tmpImages[c].transform.localScale.x / 2f;

                    // Puts the shadow below the page by half its scaled image height plus four
                    // thirds of the scaled shadow texture height.
                    tableShadows.transform.GetChild(c).GetComponent<Image>().transform.localPosition = new Vector3(tmpPages[c].transform.position.x, fRealMiddlePosY - height - 4 * (fShadowTextureH * shadowScale) / 3f, 0);

                }
			}

        }

        public void click(int id)
        {
            if (bStartingGame)
                return;

            // A click on the centred page starts the game, and a click on any other page moves one
            // page toward it.
            if (id == _currentPage)
            {
                if (canEnable())
                {
                    // The page must also be almost still, so a click during a flick does not
                    // launch the game.
                    if (Mathf.Abs(_scroll_rect.velocity.x) <= .1f)
                    {
                        LeanTween.scale(tmpImages[CurrentPage].gameObject, new Vector2(.85f, .85f), 0.6f).setEase(LeanTweenType.easeOutElastic).setOnComplete(callGame);
                        // Blocks further clicks while the launch tween runs and the scene loads.
                        bStartingGame = true;
                    }
                }
            }
            else if (id < _currentPage)
            {
                scrollLeft();
            }
            else
            {
                scrollRighit();
            }
        }

        public void callGame()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("hra");
        }

        bool _bLock;

        float fTimer;

        private void Update()
        {
            changeMainImage();

            // Bounces the settled page once; _bLock keeps it from bouncing again until five
            // seconds pass.
            if (_settled && !_bLock)
            {
                fTimer = 0f;
                _bLock = true;
                LeanTween.scale(tmpImages[CurrentPage].gameObject, vecBouncMax, 0.3f).setOnComplete(scaleDown);
            }

            if(_bLock)
            {
                fTimer += Time.deltaTime;
                if (fTimer > 5f)
                    _bLock = false;
            }

            if (!_settled)
            {
                float iPageDiff;

                for (int c = 0; c < arrSize; c++)
                {
                    // Reduces to the absolute world x of the page, so it is zero when the page is
                    // centred.
                    iPageDiff = Mathf.Abs(iPageWidth2 - (tmpPages[c].transform.position.x + iPageWidth2));

                    if (iPageDiff < Screen.width / 2)
                    {
                        // Linear falloff from the centre. With a width of 1080, d=0 gives
                        // 0.4+1*0.4=0.8, and d=270 gives 0.4+0.5*0.4=0.6. Pages 540 or more away
                        // are left as they are.
                        tmpImages[c].transform.localScale = vecMinScale + (1 - iPageDiff * 2f / iPageWidth) * vecMidScale;
                    }
                }

            }

            // At rest and not lerping, the method snaps to the nearest page if needed and returns,
            // so the page, shadow and data updates below run only while moving.
            if (!_lerp && _scroll_rect.velocity == Vector2.zero)
            {
                if (!_settled && !_pointerDown && !IsRectSettledOnaPage(_screensContainer.localPosition))
                {

                    ScrollToClosestElement();
                }
                return;
            }
			
			if (_lerp)
			{
				// Exponential easing toward the target; it snaps exactly once it is within 0.15
				// units, so the lerp ends.
				_screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, transitionSpeed * Time.deltaTime);
				if (Vector3.Distance (_screensContainer.localPosition, _lerp_target) < 0.15f) 
				{
					_screensContainer.localPosition = _lerp_target;
					_lerp = false;
					EndScreenChange ();
                }
            }


            // Derives the page from the container position, so the page index follows drags as
            // well as lerps.
            CurrentPage = GetPageforPosition(_screensContainer.localPosition);

            if (GameDataManager.instance != null)
            {
                GameDataManager.instance.levelImage = tmpImages[CurrentPage].gameObject.transform.GetChild(0).GetComponent<Image>().sprite;
                GameDataManager.instance.iActualPage = CurrentPage;
            }
                

            for (int c = 0; c < arrSize; c ++)
			{
                float shadowScale = tmpImages[c].transform.localScale.x * 1.25f;
                tableShadows.transform.GetChild(c).GetComponent<Image>().transform.localScale = tmpImages[c].transform.localScale * 1.25f;

                Vector3 textPos = tmpImages[c].gameObject.transform.GetChild(0).GetComponent<Image>().transform.position;

                // Shadow sits below the page by half its scaled image height plus 180, times the
                // canvas y scale so it stays correct in world units.
                textPos.y -= (tmpImages[c].gameObject.transform.GetChild(0).GetComponent<Image>().sprite.texture.height + 180) * tmpImages[c].transform.localScale.y / 2f * canvas.transform.localScale.y;
                tableShadows.transform.GetChild(c).GetComponent<Image>().transform.position = textPos;
			}
			

            if (!_pointerDown)
            {
                // A snap is started only by inertia after release, never while the pointer holds
                // the content.
                if (_scroll_rect.velocity.x > .01 || _scroll_rect.velocity.x < -.01)
                {
                    if (IsRectMovingSlowerThanThreshold(trashold) || IsRectMovingSlowerThanThreshold(-trashold))
                    {

                        ScrollToClosestElement();
                    }
                }
			}
		}

        void scaleDown()
        {
            // After the third bounce on the same page the carousel moves to the next page.
            // bounceCnt resets when the page changes in changeMainImage.
            if (++bounceCnt >= 3)
            {
                LeanTween.scale(tmpImages[CurrentPage].gameObject, vecMaxScale, 0.8f).setEase(LeanTweenType.easeOutBack).setOnComplete(scrollRighit);
                bounceCnt = 0;
            }
            else
            {

                LeanTween.scale(tmpImages[CurrentPage].gameObject, vecMaxScale, 0.8f).setEase(LeanTweenType.easeOutBack);
            }
            
        }

        int bounceCnt = 0;
        private float fTime;

        void changeMainImage()
        {
            // Detects a page change since the last frame and resets the bounce count and the idle
            // timer for the new page.
            if (_iLastPage != CurrentPage)
            {
                _iLastPage = _currentPage;
                bounceCnt = 0;
                fTime = 0;
            }
        }

        /// <summary>
        /// Decides whether a click on the centred page may start the game. It is allowed if
        /// settled, or if the content is free and slower than trashold. At the first or last page,
        /// motion toward the edge is also allowed, since it cannot change the page.
        /// </summary>
        private bool canEnable()
        {
            if (_settled)
            {
                return true;
            }

            if (_pointerDown)
                return false;

            if (Mathf.Abs(_scroll_rect.velocity.x) < trashold)
                return true;

            if (_currentPage == 0)
            {
                
                if (_scroll_rect.velocity.x > 0)
                    return true;
            }
            if (_currentPage == arrSize - 1)
            {
                
                if (_scroll_rect.velocity.x < 0)
                    return true;
            }

            return false;

        }

        private void updateTutorial()
        {
            // Moves one page right after each six seconds of accumulated time, and restarts the
            // count each time.
            fTime += Time.deltaTime;

            if(fTime >= 6)
            {
                scrollRighit();
                fTime = 0;
            }
        }

        private void scrollRighit()
        {

            _settled = false;
            _lerp = false;
            StartScreenChange();
            _startPosition = _screensContainer.localPosition;
            // A negative velocity moves the content left, toward higher page indices. The Update
            // inertia check then snaps to the page it reaches.
            _scroll_rect.velocity = new Vector3(-2000, 0, 0);
        }

        private void scrollLeft()
        {

            _settled = false;
            _lerp = false;
            StartScreenChange();
            _startPosition = _screensContainer.localPosition;
            _scroll_rect.velocity = new Vector3(2000, 0, 0);
        }

        private bool IsRectMovingSlowerThanThreshold(float startingSpeed)
		{
			// With ±trashold, this is true when the speed is between trashold and
			// SwipeVelocityThreshold in either direction, so a slowing flick gets snapped.
			return ((_scroll_rect.velocity.x > startingSpeed && _scroll_rect.velocity.x < SwipeVelocityThreshold) || (_scroll_rect.velocity.x < startingSpeed && _scroll_rect.velocity.x > -SwipeVelocityThreshold));
		}
        
        void DistributePages()
		{
			_screens = _screensContainer.childCount;
			_scroll_rect.horizontalNormalizedPosition = 0;

                //set width of container
                float pageStep;

                float scale = 1.5f;
                try
                {
                    // Scales the page step by 16:9 over the camera aspect, so wider screens get
                    // tighter spacing. If Camera.main throws, the default 1.5 is kept.
                    scale = 1.7777777f / Camera.main.aspect;
                }
                catch (System.Exception)
                {
                }

                int width = 0;
                float height = 0;
                float offsetX = 0;
                // The cast truncates only panelDimensions.width before the multiply by PageStep.
                pageStep = _childSize = (int)panelDimensions.width * PageStep;

                pageStep *= scale;
                _childSize *= scale;
                
                for (int i = 0; i < _screensContainer.transform.childCount; i++)
                {
                //Childsizing
                RectTransform child = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
               
                // width stays 0, so the offset is i*pageStep truncated. With a step of 1080, page
                // i sits at 1080*i.
                offsetX = width + (int)(i * pageStep);

                    child.sizeDelta = new Vector2(panelDimensions.width, panelDimensions.height);
                child.anchoredPosition = new Vector2(offsetX, 0);
                child.pivot = child.anchorMin = child.anchorMax = _childAnchorPoint;
                
                    tmpImages[i] = _screensContainer.transform.GetChild(i).transform.GetChild(0).gameObject.GetComponent<Image>();
                    
                }
                // Equals the last page's offset, so the container's right edge reaches the last
                // page's anchor, e.g. 11*1080 = 11880 for 12 pages.
                height = offsetX + width * -1;
                _screensContainer.offsetMax = new Vector2(height, 0);

                
                iHalfWidthContainer = Mathf.Round(height / 2f);
                


        }

		//public methods
        public void AddChild (GameObject GO)
		{
			AddChild (GO, false);
		}

		public void AddChild (GameObject GO, bool WorldPositionStays)
		{
			// Resets scrolling before re-parenting, so the layout below starts from the left end.
			_scroll_rect.horizontalNormalizedPosition = 0;
			GO.transform.SetParent (_screensContainer,WorldPositionStays);
			InitialiseChildObjectsFromScene ();
			DistributePages ();
			if (MaskArea != null)
			{
				UpdateVisible ();
			}
			SetScrollContainerPosition ();
		}

		public void RemoveChild (int index, out GameObject ChildRemoved)
		{
			RemoveChild (index, false, out ChildRemoved);
		}

		public void RemoveChild (int index, bool WorldPositionStays, out GameObject ChildRemoved)
		{
			ChildRemoved = null;

			// An out-of-range index leaves the hierarchy unchanged and returns ChildRemoved as
			// null.
			if (index < 0 || index >= _screensContainer.childCount)
			{
				return;
			}
			_scroll_rect.horizontalNormalizedPosition = 0;
			Transform child = _screensContainer.transform.GetChild (index);
			child.SetParent(null, WorldPositionStays);
			ChildRemoved = child.gameObject;

			InitialiseChildObjectsFromScene ();
			DistributePages ();
			if (MaskArea != null)
			{
				UpdateVisible ();
			}
			// Clamps the current page when removal left it past the last remaining page.
			if (_currentPage > _screens -1)
			{
				CurrentPage = _screens -1;
			}
			SetScrollContainerPosition ();
		}

		public void RemoveAllChildren (out GameObject[] ChildrenRemoved)
		{
			RemoveAllChildren (false, out ChildrenRemoved);
		}

		public void RemoveAllChildren (bool WorldPositionStays, out GameObject[] ChildrenRemoved)
		{
			int screenCount = _screensContainer.childCount;
			ChildrenRemoved = new GameObject[screenCount];
			// Walks backward so detaching a child does not shift the indices of those not yet
			// visited.
			for (int i = screenCount - 1; i >= 0; i--)
			{
				ChildrenRemoved[i] = _screensContainer.GetChild(i).gameObject;
				ChildrenRemoved[i].transform.SetParent(null, WorldPositionStays);
			}
			_scroll_rect.horizontalNormalizedPosition = 0;
			CurrentPage = 0;

			InitialiseChildObjectsFromScene ();
			DistributePages ();
			if (MaskArea != null)
			{
				UpdateVisible ();
			}
		}

		void SetScrollContainerPosition ()
		{
			_scrollStartPosition = _screensContainer.localPosition.x;
			// Maps the page index to a 0..1 scroll position, e.g. page 3 of 12 gives 3/11 ≈ 0.273.
			_scroll_rect.horizontalNormalizedPosition = (float)_currentPage / (_screens -1);

			OnCurrentScreenChange(_currentPage);
		}

		public void UpdateLayout()
		{
			_lerp = false;
			DistributePages();
			if (MaskArea != null)
			{
				UpdateVisible();
			}
			SetScrollContainerPosition();
			OnCurrentScreenChange(_currentPage);
		}

		void OnRectTransformDimensionsChange()
		{
			// Layout waits until _childAnchorPoint is non-zero, which Start sets to (0, 0.5).
			if (_childAnchorPoint == Vector2.zero)
			{
				//dont update layout if no children are assigned
			}
			else
			{
				UpdateLayout();
			}
		}

		void OnEnable ()
		{
			InitialiseChildObjectsFromScene ();
			DistributePages ();
			if (MaskArea != null)
			{
				UpdateVisible ();
			}
			// JumpOnEnable places the container at the current page at once; RestartOnEnable then
			// moves to StartingScreen.
			if (JumpOnEnable || !RestartOnEnable)
			{
				SetScrollContainerPosition ();
			}
			if (RestartOnEnable)
			{
				GoToScreen (StartingScreen);
			}
		}

        public void OnEndDrag (PointerEventData eventData)
		{
			_pointerDown = false;
			//horizontal
			if (_scroll_rect.horizontal)
			{
				float swipeDistance = (Vector3.Distance(_startPosition, _screensContainer.localPosition));
				// A fast swipe is shorter than one panel width but at least FastSwipeThreshold. It
				// changes the page directly instead of relying on inertia snapping.
				if (UseFastSwipe && swipeDistance < panelDimensions.width && swipeDistance >= FastSwipeThreshold)
				{
					// Velocity is cleared so inertia does not fight the page change that follows.
					_scroll_rect.velocity = Vector3.zero;
					//right
					if (_startPosition.x - _screensContainer.localPosition.x > 0)
					{
						NextScreen ();
					}
					//left
					else
					{
						PreviousScreen();
					}
				}
			}		
		}
    }
}
