/*
 * Sorts game objects into seven ordered draw layers for a renderer. Callers queue objects with
 * AddObject, can sort a layer by each object's SortValue with SortLayerAscending, read layers back
 * through either indexer, and empty all layers with ClearDisplayList. Only additions to Main and
 * Surface are serialized by per-layer locks. The other layers, clearing, sorting and reads take no
 * lock. Two comparers order objects by SortValue, one ascending and one descending.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using Manticore.Level;
using Manticore.Objects;

namespace Manticore.Graphics
{
    public class DisplayList
    {
        /// <summary>
        /// The values 0 to 6 also serve as indexes into mLayerLocks and as the int accepted by
        /// this[int]; LayerCount returns 7 to match.
        /// </summary>
        public enum Layer
        {
            BG0,
            BG1,
            Surface,
            Main,
            MainPlus,
            FG0,
            HUD
        }

        /// <summary>
        /// Created once in the static constructor and shared by every DisplayList; the comparer
        /// holds no state of its own.
        /// </summary>
        private static VerticalSorterASC VerticalSorterASC;

        #region Fields
        private List<CoreObject> mBG0;
        private List<CoreObject> mBG1;
        private List<CoreObject> mS0;
        private List<CoreObject> mM0;
        private List<CoreObject> mM1;
        private List<CoreObject> mFG0;
        private List<CoreObject> mHUD;
        #endregion

        /// <summary>
        /// One lock object per Layer value, indexed by the enum's integer value. Surface (2) and
        /// Main (3) each have their own lock, so adds to one do not block adds to the other.
        /// </summary>
        private object[] mLayerLocks;

        static DisplayList()
        {
            VerticalSorterASC = new VerticalSorterASC();
        }

        public DisplayList()
        {
            InitializeDisplayList();
        }

        private void InitializeDisplayList()
        {
            // Each list starts with capacity Globals.DisplayListSize, so a layer can take that
            // many objects before the list has to grow.
            mBG0 = new List<CoreObject>(Globals.DisplayListSize);
            mBG1 = new List<CoreObject>(Globals.DisplayListSize);
            mS0 = new List<CoreObject>(Globals.DisplayListSize);
            mM0 = new List<CoreObject>(Globals.DisplayListSize);
            mM1 = new List<CoreObject>(Globals.DisplayListSize);                
            mFG0 = new List<CoreObject>(Globals.DisplayListSize);
            mHUD = new List<CoreObject>(Globals.DisplayListSize);

            //Create ganular locks
            mLayerLocks = new object[7];
            for (int i = 0; i < mLayerLocks.Length; i++)
            {
                mLayerLocks[i] = new object();
            }
        }

        /// <summary>
        /// Empties every layer without taking the layer locks; List.Clear keeps each list's
        /// capacity for the next fill.
        /// </summary>
        public void ClearDisplayList()
        {
            mBG0.Clear();
            mBG1.Clear();
            mS0.Clear();
            mM0.Clear();
            mM1.Clear();
            mFG0.Clear();
            mHUD.Clear();
        }

        public void AddObject(CoreObject entity, Layer targetLayer)
        {

            // Only these two layers are written under their lock; adds to any other layer go
            // straight to the list.
            if (targetLayer == Layer.Main || targetLayer == Layer.Surface)
            {
                lock (mLayerLocks[(int)targetLayer])
                {
                    GetLayer(targetLayer).Add(entity);
                }
            }
            else
            {
                GetLayer(targetLayer).Add(entity);
            }
        }

        /// <summary>
        /// Maps each enum value to its list. Any value outside 0–6, such as (Layer)9 arriving
        /// through this[int], falls back to mBG0.
        /// </summary>
        private List<CoreObject> GetLayer(Layer targetLayer)
        {
            switch (targetLayer)
            {
                case Layer.BG0: return mBG0;
                case Layer.BG1: return mBG1;
                case Layer.FG0: return mFG0;
                case Layer.Surface: return mS0;
                case Layer.Main: return mM0;
                case Layer.MainPlus: return mM1;
                case Layer.HUD: return mHUD;

                default: return mBG0;
            }
        }


        /// <summary>
        /// List.Sort is not stable, so objects with equal SortValue may change order between sorts.
        /// No lock is taken here.
        /// </summary>
        public void SortLayerAscending(Layer layer)
        {
            List<CoreObject> gomList = GetLayer(layer);

            gomList.Sort(VerticalSorterASC);
        }

        public List<CoreObject> this[Layer layer]
        {
            get { return GetLayer(layer); }
        }

        /// <summary>
        /// The cast is not range-checked, so an out-of-range index returns the BG0 list rather than
        /// throwing.
        /// </summary>
        public List<CoreObject> this[int index]
        {
            get { return GetLayer((Layer)index); }
        }

        public int LayerCount { get { return 7; } }
    }

    class VerticalSorterASC : IComparer<CoreObject>
    {
        public int Compare(CoreObject x, CoreObject y)
        {
            float lhs = x.SortValue;
            float rhs = y.SortValue;

            // These are plain float comparisons: if either SortValue is NaN, neither test holds
            // and the pair compares as equal.
            if (lhs < rhs)
            {
                return -1;
            }
            else if (lhs > rhs)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Uses the same tests as VerticalSorterASC with the results swapped, so a larger SortValue
    /// comes first, e.g. 5 before 2.
    /// </summary>
    class VerticalSorterDES : IComparer<CoreObject>
    {
        public int Compare(CoreObject x, CoreObject y)
        {
            float lhs = x.SortValue;
            float rhs = y.SortValue;

            if (lhs < rhs)
            {
                return 1;
            }
            else if (lhs > rhs)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
