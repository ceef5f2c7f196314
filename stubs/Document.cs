// Stand-in for the ODX 2.0.1 model that the program using this library hands it: a small working
// document tree written from the callers in src/, not the real model.
using System.Collections;
using System.Collections.Generic;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>
    /// An element of the document tree: ID, short name, its owner and the elements it owns.
    /// </summary>
    public class VOdxElement
    {
        private readonly string mId;
        private readonly string mShortName;
        private readonly List<VOdxElement> mOwned = new List<VOdxElement>();
        private readonly VOdxCollection<VSdg> mSdgs;

        public VOdxElement(string iId, string iShortName)
        {
            mId = iId;
            mShortName = iShortName;
            mSdgs = new VOdxCollection<VSdg> { Owner = this };
        }

        public string GetId() => mId;

        public string GetShortName() => mShortName;

        /// <summary>The document at the top of the owner chain, or null outside a document.</summary>
        public VOdx GetRootElement()
        {
            VOdxElement element = this;
            while (element.Owner != null)
            {
                element = element.Owner;
            }
            return element as VOdx;
        }

        public VOdxCollection<VSdg> SdgCollection() => mSdgs;

        internal VOdxElement Owner { get; private set; }

        internal IEnumerable<VOdxElement> Owned => mOwned;

        internal void SetOwner(VOdxElement iOwner)
        {
            Owner?.mOwned.Remove(this);
            Owner = iOwner;
            iOwner?.mOwned.Add(this);
        }

        /// <summary>Releases the old single child and takes the new one.</summary>
        protected T Child<T>(T iOld, T iNew) where T : VOdxElement
        {
            iOld?.SetOwner(null);
            iNew?.SetOwner(this);
            return iNew;
        }

        /// <summary>The first element of kind T with this ID in the subtree, in document order.</summary>
        internal T Find<T>(string iId) where T : VOdxElement
        {
            foreach (VOdxElement owned in mOwned)
            {
                T found = (owned is T match && owned.mId == iId) ? match : owned.Find<T>(iId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A collection of owned items; adding an element makes the collection's owner its owner.
    /// </summary>
    public class VOdxCollection<T> : IEnumerable<T>
    {
        private readonly List<T> mItems = new List<T>();

        internal VOdxElement Owner { get; set; }

        internal bool HasItems => mItems.Count > 0;

        public void Add(T iItem)
        {
            mItems.Add(iItem);
            (iItem as VOdxElement)?.SetOwner(Owner);
        }

        public IEnumerator<T> GetEnumerator() => mItems.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class VComparamRefCollection : VOdxCollection<VComparamRef> { }
    public class VDataObjectPropCollection : VOdxCollection<VDataObjectProp> { }
    public class VDiagCommProxyCollection : VOdxCollection<IDiagCommProxy> { }
    public class VDiagLayerContainerCollection : VOdxCollection<VDiagLayerContainer> { }
    public class VDiagVariableProxyCollection : VOdxCollection<IDiagVariableProxy> { }
    public class VDopBaseCollection : VOdxCollection<VDopBase> { }
    public class VEcuSharedDataLinkCollection : VOdxCollection<VEcuSharedDataLink> { }
    public class VLinkComparamRefCollection : VOdxCollection<VLinkComparamRef> { }
    public class VParentRefCollection : VOdxCollection<VParentRef> { }
    public class VPhysicalDimensionCollection : VOdxCollection<VPhysicalDimension> { }
    public class VTableCollection : VOdxCollection<VTable> { }
    public class VUnitCollection : VOdxCollection<VUnit> { }
    public class VVariableGroupCollection : VOdxCollection<VVariableGroup> { }

    /// <summary>
    /// The root of a document: its layer containers, comparam specs and vehicle links.
    /// </summary>
    public class VOdx : VOdxElement
    {
        private readonly VDiagLayerContainerCollection mContainers;
        private readonly VOdxCollection<VComparamSpec> mComparamSpecs;
        private readonly VOdxCollection<VLogicalLink> mLogicalLinks;
        private readonly VOdxCollection<VPhysicalVehicleLink> mPhysicalVehicleLinks;

        public VOdx() : base(null, null)
        {
            mContainers = new VDiagLayerContainerCollection { Owner = this };
            mComparamSpecs = new VOdxCollection<VComparamSpec> { Owner = this };
            mLogicalLinks = new VOdxCollection<VLogicalLink> { Owner = this };
            mPhysicalVehicleLinks = new VOdxCollection<VPhysicalVehicleLink> { Owner = this };
        }

        public VDiagLayerContainerCollection DiagLayerContainerCollection() => mContainers;

        public VOdxCollection<VComparamSpec> ComparamSpecCollection() => mComparamSpecs;

        public VOdxCollection<VLogicalLink> LogicalLinkCollection() => mLogicalLinks;

        public VOdxCollection<VPhysicalVehicleLink> PhysicalVehicleLinkCollection() => mPhysicalVehicleLinks;
    }

    public abstract class VOdxCategory : VOdxElement
    {
        protected VOdxCategory(string iId, string iShortName) : base(iId, iShortName) { }
    }

    public class VDiagLayerContainer : VOdxCategory
    {
        private readonly VOdxCollection<VDiagLayer> mLayers;

        public VDiagLayerContainer(string iId, string iShortName) : base(iId, iShortName)
        {
            mLayers = new VOdxCollection<VDiagLayer> { Owner = this };
        }

        public VOdxCollection<VDiagLayer> DiagLayerCollection() => mLayers;
    }

    /// <summary>
    /// A reference: holds the ID-REF of its target and resolves it in its own document.
    /// </summary>
    public class VOdxlink : VOdxElement
    {
        private readonly string mIdRef;

        public VOdxlink(string iIdRef) : base(null, null)
        {
            mIdRef = iIdRef;
        }

        protected T Target<T>() where T : VOdxElement
        {
            VOdx root = GetRootElement();
            return (root == null || mIdRef == null) ? null : root.Find<T>(mIdRef);
        }
    }

    public class VSdg : VOdxElement
    {
        private VSdgCaption mSdgCaption;

        public VSdg() : base(null, null) { }

        public void SetSdgCaption(VSdgCaption iSdgCaption) => mSdgCaption = Child(mSdgCaption, iSdgCaption);
    }

    public class VSdgCaption : VOdxElement
    {
        public VSdgCaption(string iId, string iShortName) : base(iId, iShortName) { }
    }

    /// <summary>
    /// Walks an element and everything it owns, in document order.
    /// </summary>
    public abstract class VOdxElementTraverser
    {
        protected void DispatchOdxElement(VOdxElement iElement)
        {
            if (iElement is VSdgCaption caption)
            {
                PreProcessSdgCaption(caption);
            }
            foreach (VOdxElement owned in iElement.Owned)
            {
                DispatchOdxElement(owned);
            }
        }

        protected virtual void PreProcessSdgCaption(VSdgCaption iSdgCaption) { }
    }

    public static class VOdxLinkUtil
    {
        /// <summary>The element itself or its nearest owner that is a diag layer, else null.</summary>
        public static VDiagLayer GetLayer(VOdxElement iElement) => Nearest<VDiagLayer>(iElement);

        /// <summary>The element itself or its nearest owner that is a category, else null.</summary>
        public static VOdxCategory GetCategory(VOdxElement iElement) => Nearest<VOdxCategory>(iElement);

        private static T Nearest<T>(VOdxElement iElement) where T : VOdxElement
        {
            for (VOdxElement element = iElement; element != null; element = element.Owner)
            {
                if (element is T match)
                {
                    return match;
                }
            }
            return null;
        }
    }
}
