/*
 * Draws a vertical list of text items inside fixed bounds, keeps a selection, and scrolls the view
 * one row at a time with a short slide. Item changes only set a dirty flag; the next Update calls
 * Revalidate, which recomputes the row count from the bounds and rebuilds one cached TextObject
 * per item. SelectDown and SelectUp move the selection and, near the view edges, switch to a
 * scrolling state that Update advances by a few pixels per call until a full row has moved, then
 * shifts the first visible index. With quantities enabled, repeated items share one row with a
 * count.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;
using Manticore;
using Manticore.Objects.System.Tasks;
using static Manticore.Graphics.DisplayList;


#endregion

namespace Ramen.Objects.System.UI
{
    // Implementation of a list that the user can select items from.  Also has support for
    // vertical scrolling of the list and list of items is not fixed, meaning vertical scrolling is
    // enabled.
    public class UIListBox : UIControl
    {
        #region Fields
        /// <summary>
        /// SelectDown acts only in Normal; the two scrolling states make Update slide the rows
        /// until a full row height is covered, then return to Normal.
        /// </summary>
        enum State
        {
            Normal,
            ScrollingUp,
            ScrollingDown
        }

        /// <summary>
        /// Each text appears once, in insertion order; mCachedTextObjects is index-aligned with
        /// this list after every Revalidate.
        /// </summary>
        private List<string> mItems;
        /// <summary>
        /// Counts keyed by item text, read for display only while quantities are enabled.
        /// </summary>
        private Dictionary<string, int> mItemQuantities;
        private List<TextObject> mCachedTextObjects;
        private State mState = State.Normal;

        /// <summary>
        /// -1 means no selection; SelectDown from -1 selects index 0.
        /// </summary>
        private int mSelectedIndex = -1;
        /// <summary>
        /// -1 while the list is empty, otherwise the index of the top drawn item.
        /// </summary>
        private int mFirstVisibleItemIndex = -1;
        /// <summary>
        /// Set from the bounds height in Revalidate and raised by one during a downward scroll so
        /// the incoming row is drawn.
        /// </summary>
        private int mVisibleItemsCount = 0; // Number of rows from the first item visible in current view
        private bool mEnableQuantity = false;
        /// <summary>
        /// Moves 4 pixels per Update, so with 24-pixel rows one scroll takes 6 updates.
        /// </summary>
        private float mVerticalScrollingOffset = 0; // for the scrolling animation

        /// <summary>
        /// Set by every item change and cleared by Revalidate, so the cache is rebuilt at most once
        /// per Update.
        /// </summary>
        private bool mContentsInvalidated = false;

        private int mScrollingThreshold = 2; // this means if the selection is 2 items away from bottom of view, start the scrolling
        /// <summary>
        /// Rows are spaced by this many pixels; the bounds height divided by it gives the visible
        /// row count.
        /// </summary>
        private int mRowHeight = 24;
        private TextObject.OriginMode mOrigin;

        #endregion

        #region Constructor

        public UIListBox(string name, Rectangle bounds, TextObject.OriginMode textAlignment, UIControl parent)
            : base(name, parent)
        {
            mBounds = bounds;
            mItems = new List<string>();
            mItemQuantities = new Dictionary<string, int>();
            mCachedTextObjects = new List<TextObject>();
            mOrigin = textAlignment;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Recalculate the number of lines fit into the current bounds and also update text cache.
        /// </summary>
        private void Revalidate()
        {
            // Integer division: a height of 100 gives 4 rows, and any height under 24 gives 0
            // rows, which is warned about but not stopped.
            int LineCount = mBounds.Height / mRowHeight;
            if (LineCount == 0)
            {
                ManticoreEngine.Logger.LogWarning(String.Format("Listbox control {0} has zero rows! Bounds Height = {1}", mEntityName, mBounds.Height));
            }

            mVisibleItemsCount = LineCount;
            if (mItems.Count == 0)
            {
                mSelectedIndex = -1;
                mFirstVisibleItemIndex = -1;
            }
            else
            {
                // A negative first visible index is reset to 0; any other index below the item
                // count is kept, so revalidation leaves the scroll position in place.
                if (mFirstVisibleItemIndex >= mItems.Count)
                {
                    // With fewer items than visible rows this is clamped to 0, for example 3 items
                    // and 4 rows gives 0.
                    mFirstVisibleItemIndex = Math.Max(0, mItems.Count - mVisibleItemsCount);
                }
                else if (mFirstVisibleItemIndex < 0)
                {
                    mFirstVisibleItemIndex = 0;
                }
            }

            // The cache is rebuilt from scratch, so the color and alpha that Update sets are
            // applied again on the next draw.
            UpdateTextObjectCache();
            mContentsInvalidated = false;
        }

        private Vector2 GetPositionForRow(int rowIndex)
        {
            Vector2 outputPosition = Vector2.Zero;
            outputPosition.X = X;
            // Rows stack downward from the control's Y and share its X.
            outputPosition.Y = (rowIndex * mRowHeight) + Y;

            return outputPosition;
        }

        private void UpdateTextObjectCache()
        {
            mCachedTextObjects.Clear();

            for (int i = 0; i < mItems.Count; ++i)
            {
                string itemText = mItems[i];

                if (mEnableQuantity)
                {
                    // "Potion" with quantity 3 becomes "[3]   Potion". Every item needs a quantity
                    // entry here; AddItem and the EnableQuantity setter provide them.
                    itemText = string.Format("[{1}]   {0}", mItems[i], mItemQuantities[mItems[i]].ToString());
                }

                // Cached positions are absolute row positions; Update repositions the visible ones
                // relative to the first visible item.
                mCachedTextObjects.Add(TextFactory.Instance().CreateMenuItemText(itemText, GetPositionForRow(i), mOrigin, Settings.ForegroundColor));
            }
        }
        #endregion

        #region Public Methods

        public void AddItem(string item)
        {
            AddItem(item, 1);
        }

        public void AddItem(string item, int quantity)
        {
            // Repeated text is not added again. With quantities enabled the count grows instead,
            // so adding "Key" with 2 and then 1 gives one row "[3]   Key"; with them disabled the
            // quantity argument is ignored.
            if (!mItems.Contains(item))
            {
                mItems.Add(item);
            }

            if (mEnableQuantity)
            {
                if (mItemQuantities.ContainsKey(item))
                {
                    mItemQuantities[item] += quantity;
                }
                else
                {
                    mItemQuantities.Add(item, quantity);
                }
            }

            mContentsInvalidated = true;
        }

        public void AddItems(string[] items)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                // Each item is added with quantity 1.
                AddItem(items[i]);
            }

            mContentsInvalidated = true;
        }

        public void RemoveItem(string item)
        {
            // With quantities enabled a count of 3 drops to 2 and the row stays; the row goes only
            // when the count is 1. Otherwise List.Remove drops the first match and does nothing
            // when the text is absent.
            if (mItems.Contains(item) && mEnableQuantity)
            {
                if (mItemQuantities[item] == 1)
                {
                    mItemQuantities.Remove(item);
                    mItems.Remove(item);
                }
                else
                {
                    mItemQuantities[item] -= 1;
                }
            }
            else
            {
                mItems.Remove(item);
            }

            mContentsInvalidated = true;
        }

        public void RemoveItem(int index)
        {
            // Out-of-range indices are ignored.
            if (index < 0 || index >= mItems.Count)
                return;

            RemoveItem(mItems[index]);
        }

        public void Clear()
        {
            // Selection and first visible index become -1 on the next Revalidate, which sees an
            // empty list.
            mItems.Clear();
            mItemQuantities.Clear();
            mContentsInvalidated = true;
        }

        public string GetItem(int index)
        {
            if (index < 0 || index >= mItems.Count)
                return null;

            return mItems[index];
        }

        #endregion

        #region Input Handling
        
        public void SelectDown()
        {
            // Ignored while a scroll animation is running.
            if (mState != State.Normal)
                return;

            int NextIndex = mSelectedIndex + 1;
            // One empty-string item is stepped over as a separator; only a single one is skipped.
            if (NextIndex < mItems.Count && mItems[NextIndex].Length == 0)
                NextIndex++;

            // With the first visible index 0 and 4 rows, the bottom is 3; NextIndex 2 > 1, and
            // with 10 items 3 < 9, so a scroll starts. The selection becomes 2 and the visible
            // count 5, so row 4 is drawn during the slide; AdvanceScrollDownPointers takes the
            // extra row back.
            if (NextIndex > this.BottomVisibleIndex - mScrollingThreshold && this.BottomVisibleIndex < EndIndex)
            {
                mState = State.ScrollingDown;

                mSelectedIndex = NextIndex;
                mVisibleItemsCount++;
            }
            else
            {
                // At the end of the list the selection stays on the last item.
                if (NextIndex <= EndIndex)
                    mSelectedIndex = NextIndex;
            }
        }

        public void SelectUp()
        {
            int NextIndex = mSelectedIndex - 1;
            // Mirrors SelectDown: one empty separator row above is stepped over.
            if (NextIndex >= 0 && mItems[NextIndex].Length == 0)
                NextIndex--;

            // With the first visible index 3 and selection 5, NextIndex 4 < 5 starts an upward
            // scroll that ends with the first visible index at 2. When the first visible index is
            // 0 no scroll starts and the selection stops at 0.
            if (NextIndex < mFirstVisibleItemIndex + mScrollingThreshold && mFirstVisibleItemIndex > 0)
            {
                mState = State.ScrollingUp;
                mSelectedIndex = NextIndex;
            }
            else
            {
                if (NextIndex >= 0)
                    mSelectedIndex = NextIndex;
            }
        }

        /// <summary>
        /// Ends a downward scroll: the top row moves down one and the visible count goes back to
        /// what Revalidate set.
        /// </summary>
        private void AdvanceScrollDownPointers()
        {
            mFirstVisibleItemIndex += 1;
            mVisibleItemsCount -= 1;
        }

        private void AdvanceScrollUpPointers()
        {
            mFirstVisibleItemIndex -= 1;
        }
        #endregion

        #region Scroll
        private void HandleScrollingDown()
        {
            // After six updates the offset reaches -24 and the scroll completes.
            mVerticalScrollingOffset -= 4;
            if (mVerticalScrollingOffset <= -mRowHeight) // moved full row
            {
                mVerticalScrollingOffset = 0;

                AdvanceScrollDownPointers();
                mState = State.Normal;
            }
        }

        private void HandleScrollingUp()
        {
            // Upward counterpart: the offset grows toward a full row, then the view moves up one
            // item.
            mVerticalScrollingOffset += 4;
            if (mVerticalScrollingOffset >= mRowHeight) // moved full row
            {
                mVerticalScrollingOffset = 0;
                AdvanceScrollUpPointers();

                mState = State.Normal;
            }
        }
        #endregion

        #region Rendering
        public override void Update(GameTime gameTime)
        {
            // While hidden there is no revalidation, animation or drawing, so a pending scroll
            // resumes once the list is shown.
            if (mVisible == false)
                return;

            // Revalidating before drawing keeps the cache index-aligned with mItems for the loop
            // below.
            if (mContentsInvalidated)
            {
                Revalidate();
            }

            switch (mState)
            {
                case State.ScrollingDown:
                    HandleScrollingDown();
                    break;
                case State.ScrollingUp:
                    HandleScrollingUp();
                    break;
            }

            if (mItems.Count > 0)
            {
                // Draws from the first visible item through LastVisibleItemIndex, which never
                // passes the last item.
                for (int i = mFirstVisibleItemIndex; i <= LastVisibleItemIndex; ++i)
                {
                    mCachedTextObjects[i].Position = GetPositionForRow(i - mFirstVisibleItemIndex);

                    if (mState != State.Normal)
                    {
                        // The slide offset is added only while scrolling; the update that
                        // completes a scroll returns to Normal and draws rows at their rest
                        // positions.
                        mCachedTextObjects[i].Y += mVerticalScrollingOffset;
                    }

                    mCachedTextObjects[i].Update(gameTime);

                    if (mSelectedIndex != i)
                    {
                        mCachedTextObjects[i].TextColor = Settings.ForegroundColor;

                        // The top row fades when items exist above the view, and the last drawn
                        // row fades when items exist below it; the selected row is never faded.
                        if ( (i == mFirstVisibleItemIndex)
                                && mFirstVisibleItemIndex > this.BottomVisibleIndex
                            || (i == LastVisibleItemIndex)
                                && this.BottomVisibleIndex < mItems.Count - 1
                            || (i == mFirstVisibleItemIndex)
                                && mFirstVisibleItemIndex > 0)
                        {
                            // advertise scrolling
                            mCachedTextObjects[i].Alpha = 0.5f;
                        }
                        else
                        {
                            mCachedTextObjects[i].Alpha = 1.0f;
                        }
                    }
                    else
                    {
                        mCachedTextObjects[i].TextColor = Settings.SelectedItemColor;
                        mCachedTextObjects[i].Alpha = 1.0f;
                    }
                    // Each visible text object is queued on the HUD layer on every Update call.
                    ManticoreEngine.Renderer.DisplayList.AddObject(mCachedTextObjects[i], Layer.HUD);
                }
            }

        }
        #endregion

        #region Properties

        /// <summary>
        /// Index of the bottom row that is visible
        /// </summary>
        private int BottomVisibleIndex
        {
            get
            {
                // First visible index 2 with 4 rows gives 5; this can pass the end of the list.
                return mFirstVisibleItemIndex + mVisibleItemsCount - 1;
            }
        }

        private int LastVisibleItemIndex
        {
            get
            {
                // Clamped to the last item: with 3 items and BottomVisibleIndex 5 this gives 2.
                return (BottomVisibleIndex < EndIndex) ? BottomVisibleIndex : EndIndex;
            }
        }

        private int EndIndex
        {
            get
            {
                // -1 for an empty list.
                return mItems.Count - 1;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return mSelectedIndex;
            }
            set
            {
                // The value is stored unchecked; SelectedText returns null for any index outside
                // the list.
                mSelectedIndex = value;
            }
        }

        public string SelectedText
        {
            get
            {
                return GetItem(mSelectedIndex);
            }
        }

        public int ItemCount
        {
            get
            {
                return mItems.Count;
            }
        }

        public bool EnableQuantity
        {
            get
            {
                return mEnableQuantity;
            }
            set
            {
                // Enabling gives count 1 to items that have no entry; disabling leaves the counts
                // in place. The setter does not set mContentsInvalidated.
                mEnableQuantity = value;
                if (mEnableQuantity)
                {
                    foreach (string item in mItems)
                    {
                        if (!mItemQuantities.ContainsKey(item))
                            mItemQuantities.Add(item, 1);
                    }
                }
            }
        }
        #endregion
    }
}
