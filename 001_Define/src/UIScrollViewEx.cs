/*
 * Extends the NGUI scroll view so that reaching either end raises an event on a
 * UIScrollViewEx_Event component on the same object. Press clears the two trigger flags at the
 * start of each touch. During a drag with the spring effect, Drag calls RestrictWithinBounds_Ex.
 * That method widens the allowed area by overMoveOffsetForSpring, jumps the content back when it
 * goes past that, and fires OnMostBottom or OnMostTop at most once per press. In other respects
 * Press and Drag follow the base handling for smooth drag start, momentum and clamping on release.
 */
using UnityEngine;

public class UIScrollViewEx : UIScrollView
{
    /// <summary>
    /// Set when the end event for that side has fired during the current press; only a new press
    /// clears it.
    /// </summary>
    bool triggeredMostTop;
    bool triggeredMostBottom;

    /// <summary>
    /// 아이템 개수 변경시 마지막 까지 강제로 스크롤 하는 현상 방지용
    /// </summary>
    public float overMoveOffsetForSpring = 50f;

    public UIScrollViewEx() : base() { }

    /// <summary>
    /// ResetPosition할 때 Bounds 갱신 시키도록 하는 메소드
    /// </summary>
    public void UpdateBounds()
    {
        // Clearing this flag makes the base class recompute bounds the next time bounds is read,
        // so items that were added or removed are seen by the next reset or restriction.
        mCalculatedBounds = false;
    }
       
    /// <summary>
    /// RestrictWithinBounds 수정 본 offset을 마진을 두고 검사하도록
    /// </summary>
    public bool RestrictWithinBounds_Ex(bool instant, bool horizontal, bool vertical)
    {
        // The content bounds are grown by overMoveOffsetForSpring on every side before the panel
        // is asked for a correction. Content can therefore go up to 50 units past an edge with no
        // correction, and an overshoot of 70 yields a correction of about 20.
        Bounds b = this.bounds;
        Vector3 constraint = mPanel.CalculateConstrainOffset(new Vector2(b.min.x - overMoveOffsetForSpring, b.min.y - overMoveOffsetForSpring), new Vector2(b.max.x + overMoveOffsetForSpring, b.max.y + overMoveOffsetForSpring));

        // Axes that cannot scroll are zeroed, so they never add to the correction or to the end
        // tests below.
        if (!horizontal) constraint.x = 0f;
        if (!vertical) constraint.y = 0f;

        // A correction of one unit or less is ignored and the method returns false, so rounding
        // noise triggers no snap and no event.
        if (constraint.sqrMagnitude > 1f)
        {
            // Drag always passes instant as true, so calls from Drag skip the spring branch and
            // always take the jump-back branch that fires the events.
            if (!instant && dragEffect == DragEffect.MomentumAndSpring)
            {
                // Spring back into place
                Vector3 pos = mTrans.localPosition + constraint;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                SpringPanel.Begin(mPanel.gameObject, pos, 13f);
            }
            else
            {
                // 스크롤 끝에 도달 했을 때
                if (!triggeredMostBottom && (constraint.y < 0f || constraint.x > 0f))
                {
                    triggeredMostBottom = true;
                    // The event component is looked up on this GameObject on every trigger. When
                    // there is none, the flag is still set and nothing is raised.
                    UIScrollViewEx_Event scrollEvent = gameObject.GetComponent<UIScrollViewEx_Event>();
                    if (scrollEvent != null)
                        scrollEvent.OnMostBottom();
                }

                else if (!triggeredMostTop && (constraint.y > 0f || constraint.x < 0f))
                {
                    triggeredMostTop = true;
                    UIScrollViewEx_Event scrollEvent = gameObject.GetComponent<UIScrollViewEx_Event>();
                    if (scrollEvent != null)
                        scrollEvent.OnMostTop();
                }

                // Jump back into position
                MoveRelative(constraint);
                // Momentum and the scroll-wheel amount are cleared, so the view does not keep
                // moving past the edge it was just pulled back from.
                mMomentum = Vector3.zero;

                mScroll = 0f;
            }
            // True means a correction was applied, either by the spring or by the jump.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Call this function when the finger gets pressed or released.
    /// </summary>
    public override void Press(bool pressed)
    {
        // Only a press re-arms the end events, so each side fires at most once per touch.
        if (pressed)
        {
            triggeredMostTop = false;
            triggeredMostBottom = false;
        }


        // Clearing the stored start offset lets the first Drag of this touch record a fresh
        // offset.
        if (smoothDragStart && pressed)
        {
            mDragStarted = false;
            mDragStartOffset = Vector2.zero;
        }

        if (enabled && NGUITools.GetActive(gameObject))
        {
            // -10 marks that no touch owns the drag; Drag claims the current touch when it sees
            // this value.
            if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;
            mCalculatedBounds = false;
            mShouldMove = shouldMove;
            // When shouldMove is false the press ends here, before momentum, spring and the drag
            // plane are touched.
            if (!mShouldMove) return;
            mPressed = pressed;

            if (pressed)
            {

                // Remove all momentum on press
                mMomentum = Vector3.zero;
                mScroll = 0f;

                // Disable the spring movement
                DisableSpring();

                // Remember the hit position
                mLastPos = UICamera.lastHit.point;

                // Create the plane to drag along
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);

                // Ensure that we're working with whole numbers, keeping it pixel-perfect
                Vector2 co = mPanel.clipOffset;
                co.x = Mathf.Round(co.x);
                co.y = Mathf.Round(co.y);
                mPanel.clipOffset = co;

                Vector3 v = mTrans.localPosition;
                v.x = Mathf.Round(v.x);
                v.y = Mathf.Round(v.y);
                mTrans.localPosition = v;
            }
            else
            {
                // Check cliping
                if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect == DragEffect.MomentumAndSpring)
                {
                    // On release the base RestrictWithinBounds runs with instant set to false, so
                    // the base spring brings the content back without the widened margin and
                    // without end events.
                    RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
                }

                
                // Runs on every release that gets past the shouldMove check, whether or not any
                // drag happened.
                if (onDragFinished != null)
                {
                    onDragFinished();

                }
            }
        }
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>
    public override void Drag()
    {
        if (enabled && NGUITools.GetActive(gameObject) && mShouldMove)
        {
            // The first drag after a release claims the drag for the touch that is moving now.
            if (mDragID == -10) mDragID = UICamera.currentTouchID;

            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            // The first drag delta is stored and subtracted from every later position, so the
            // content starts following from where the drag began to register instead of jumping by
            // that amount.
            if (smoothDragStart && !mDragStarted)
            {
                mDragStarted = true;
                mDragStartOffset = UICamera.currentTouch.totalDelta;
            }

            Ray ray = smoothDragStart ?
                UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset) :
                UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

            float dist = 0f;

            // The ray is hit against the plane built in Press, and offset is the world-space move
            // since the previous drag point.
            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                // The offset is turned into local space so the axes that the movement mode forbids
                // can be dropped, then turned back to world space. Custom mode scales each axis by
                // customMovement.
                if (offset.x != 0f || offset.y != 0f || offset.z != 0f)
                {
                    offset = mTrans.InverseTransformDirection(offset);

                    if (movement == Movement.Horizontal)
                    {
                        offset.y = 0f;
                        offset.z = 0f;
                    }
                    else if (movement == Movement.Vertical)
                    {
                        offset.x = 0f;
                        offset.z = 0f;
                    }
                    else if (movement == Movement.Unrestricted)
                    {
                        offset.z = 0f;
                    }
                    else
                    {
                        offset.Scale(customMovement);
                    }

                    offset = mTrans.TransformDirection(offset);
                }

                // Adjust the momentum
                mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

                // Move the scroll view
                if (!iOSDragEmulation || dragEffect != DragEffect.MomentumAndSpring)
                {
                    MoveAbsolute(offset);
                }
                else
                {
                    // With iOS drag emulation, content already more than one unit outside its
                    // bounds moves at half speed and loses half its momentum, so a 10-unit drag
                    // moves it only 5.
                    Vector3 constraint = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);

                    if (constraint.magnitude > 1f)
                    {
                        MoveAbsolute(offset * 0.5f);
                        mMomentum *= 0.5f;

                    }
                    else
                    {
                        MoveAbsolute(offset);
                    }
                }

                // We want to constrain the UI to be within bounds
                if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
                {
                    // Without the spring effect, the base check snaps the content to the edge.
                    // With the spring effect, the widened check lets the content go up to
                    // overMoveOffsetForSpring past the edge and fires the end events.
                    if (dragEffect != DragEffect.MomentumAndSpring)
                    {
                        RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
                    }
                    else
                    {
                        RestrictWithinBounds_Ex(true, canMoveHorizontally, canMoveVertically);
                    }
                }
            }
        }
    }


}
