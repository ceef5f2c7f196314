using System;
using System.Collections.Generic;
using System.Collections;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews {

    /// <summary>
    /// Represents the IDREF view for diagcoded types (VUnit). 
    /// Every diag layer has different sets (views)
    /// view semantics for IDREFs are resolved locally inside the view, not inside the ViewCache,
    /// because data must not be shared between different views, because the data is changed, thus the view.
    /// </summary>
    [Serializable]
    public class IdrefUnitView {
        /// <summary>
        /// Keyed by the ID from GetId, not by short name; the first unit stored under an ID wins
        /// and later ones with the same ID are dropped.
        /// </summary>
        private readonly Dictionary<string, VUnit> mCollection;

        /// <summary>
        /// Constructor for VEcuSharedData - parameter
        /// </summary>
        /// <param name="iEcuSharedData"></param>
        public IdrefUnitView(VEcuSharedData iEcuSharedData) : this(iEcuSharedData, true) {}

        /// <summary>
        /// Constructor for VProtocol - parameter
        /// </summary>
        /// <param name="iProtocol"></param>
        public IdrefUnitView(VProtocol iProtocol) : this(iProtocol, true) {}

        /// <summary>
        /// Constructor for VFunctionalGroup - parameter
        /// </summary>
        /// <param name="iFunctionalGroup"></param>
        public IdrefUnitView(VFunctionalGroup iFunctionalGroup) : this(iFunctionalGroup, true) {}

        /// <summary>
        /// Constructor for VBaseVariant - parameter
        /// </summary>
        /// <param name="iBaseVariant"></param>
        public IdrefUnitView(VBaseVariant iBaseVariant) : this(iBaseVariant, true) {}

        /// <summary>
        /// Constructor for VEcuVariant - parameter
        /// </summary>
        /// <param name="iEcuVariant"></param>
        public IdrefUnitView(VEcuVariant iEcuVariant) : this(iEcuVariant, true) {}

        /// <summary>
        /// Constructor for VEcuSharedData - parameter
        /// </summary>
        /// <param name="iEcuSharedData"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefUnitView(VEcuSharedData iEcuSharedData, bool iAddImportObjects) {
            // The layer's own units go in first, so they take precedence over any inherited or
            // imported unit with the same ID.
            mCollection = new Dictionary<string, VUnit>();
            InheritFromOwn(iEcuSharedData);
            if (iAddImportObjects) ImportFromOwn(iEcuSharedData);
        }

        /// <summary>
        /// Constructor for VProtocol - parameter
        /// </summary>
        /// <param name="iProtocol"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefUnitView(VProtocol iProtocol, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VUnit>();
            InheritFromOwn(iProtocol);
            // Only shared data parents are followed here; other parent kinds of a protocol are
            // skipped.
            if (iProtocol.HasParentRefCollection()) {
                VParentRefCollection pc = iProtocol.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VEcuSharedDataRef esdr = p as VEcuSharedDataRef;
                    if (esdr != null && esdr.HasEcuSharedData()) {
                        InheritFromEcuSharedData(esdr.GetEcuSharedData());
                    }
                }
            }
            if (iAddImportObjects) ImportFromOwn(iProtocol);
        }

        /// <summary>
        /// Constructor for VFunctionalGroup - parameter
        /// </summary>
        /// <param name="iFunctionalGroup"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefUnitView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VUnit>();
            InheritFromOwn(iFunctionalGroup);
            // Protocol parents are merged before shared data parents, so on an ID clash the
            // protocol's unit is kept.
            if (iFunctionalGroup.HasParentRefCollection()) {
                VParentRefCollection pc = iFunctionalGroup.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VProtocolRef pr = p as VProtocolRef;
                    if (pr != null && pr.HasProtocol()) {
                        InheritFromProtocol(pr.GetProtocol());
                    }
                }
                // A second pass over the same parents keeps shared data behind every protocol
                // parent, whatever their order in the list.
                foreach (VParentRef p in pc) {
                    VEcuSharedDataRef esdr = p as VEcuSharedDataRef;
                    if (esdr != null && esdr.HasEcuSharedData()) {
                        InheritFromEcuSharedData(esdr.GetEcuSharedData());
                    }
                }
            }
            // Imports come last, so a linked shared data unit never replaces one already reachable
            // through inheritance.
            if (iAddImportObjects) ImportFromOwn(iFunctionalGroup);
        }

        /// <summary>
        /// Constructor for VBaseVariant - parameter
        /// </summary>
        /// <param name="iBaseVariant"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefUnitView(VBaseVariant iBaseVariant, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VUnit>();
            InheritFromOwn(iBaseVariant);
            if (iBaseVariant.HasParentRefCollection()) {
                VParentRefCollection pc = iBaseVariant.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VProtocolRef pr = p as VProtocolRef;
                    if (pr != null && pr.HasProtocol()) {
                        InheritFromProtocol(pr.GetProtocol());
                    }
                    // Protocol and functional group parents are handled in one pass, so between
                    // them the order in the parent list decides which duplicate survives.
                    VFunctionalGroupRef fgr = p as VFunctionalGroupRef;
                    if (fgr != null && fgr.HasFunctionalGroup()){
                        InheritFromFunctionalGroup(fgr.GetFunctionalGroup());
                    }
                }
                foreach (VParentRef p in pc) {
                    VEcuSharedDataRef esdr = p as VEcuSharedDataRef;
                    if (esdr != null && esdr.HasEcuSharedData()) {
                        InheritFromEcuSharedData(esdr.GetEcuSharedData());
                    }
                }
            }
            if (iAddImportObjects) ImportFromOwn(iBaseVariant);
        }

        /// <summary>
        /// Constructor for VEcuVariant - parameter
        /// </summary>
        /// <param name="iEcuVariant"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefUnitView(VEcuVariant iEcuVariant, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VUnit>();
            InheritFromOwn(iEcuVariant);
            if (iEcuVariant.HasParentRefCollection()) {
                VParentRefCollection pc = iEcuVariant.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VBaseVariantRef bvr = p as VBaseVariantRef;
                    if (bvr != null && bvr.HasBaseVariant()) {
                        // The base variant itself is merged before sibling variants of the same
                        // base variant, so the base variant's unit beats a sibling's on an ID
                        // clash.
                        InheritFromBaseVariant(bvr.GetBaseVariant());
                        InheritFromOtherEcuVariants(bvr.GetBaseVariant(), iEcuVariant);
                    }
                }
                foreach (VParentRef p in pc) {
                    VEcuSharedDataRef esdr = p as VEcuSharedDataRef;
                    if (esdr != null && esdr.HasEcuSharedData()) {
                        InheritFromEcuSharedData(esdr.GetEcuSharedData());
                    }
                }                
            }
            if (iAddImportObjects) ImportFromOwn(iEcuVariant);
        }
        
        /// <summary>
        /// Constructor for VComparamSpec - parameter
        /// </summary>
        /// <param name="iComparamSpec"></param>
        public IdrefUnitView(VComparamSpec iComparamSpec) {
            mCollection = new Dictionary<string, VUnit>();
            // A comparam spec has no parents or imports; only its own unit spec is read, and a
            // missing spec gives an empty view.
            if (iComparamSpec.HasUnitSpec() && iComparamSpec.GetUnitSpec().HasUnitCollection()) {
                VUnitCollection uc = iComparamSpec.GetUnitSpec().UnitCollection();
                foreach (VUnit u in uc) Add(u);
            }
        }

        private void ImportFromOwn(VDiagLayer iDiagLayer) {
            // Shared data layers are skipped, so their links to other shared data are not
            // followed.
            if (!(iDiagLayer is VEcuSharedData) && iDiagLayer.HasEcuSharedDataLinkCollection()) {
                foreach (VEcuSharedDataLink ecuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection()) {
                    if (ecuSharedDataLink.HasEcuSharedData()) {
                        VEcuSharedData ecuSharedData = ecuSharedDataLink.GetEcuSharedData();
                        // Only the linked layer's own units are taken, not what it inherits or
                        // imports itself, so imports never chain.
                        InheritFromOwn(ecuSharedData);
                    }
                }
            }
        }

        private void InheritFromOwn(VDiagLayer iDiagLayer) {
            if (iDiagLayer.HasDiagDataDictionarySpec()) {
                VDiagDataDictionarySpec dds = iDiagLayer.GetDiagDataDictionarySpec();
                if (dds.HasUnitSpec() && dds.GetUnitSpec().HasUnitCollection()) {
                    VUnitCollection uc = dds.GetUnitSpec().UnitCollection();
                    foreach (VUnit u in uc) Add(u);
                }
            }
        }

        private void InheritFromProtocol(VProtocol iProtocol) {
            // Parent views are built without imports, so a parent's linked shared data does not
            // reach this view.
            IdrefUnitView unitView = new IdrefUnitView(iProtocol, false);
            InheritUnits(unitView);
        }

        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData) {
            IdrefUnitView unitView = new IdrefUnitView(iEcuSharedData, false);
            InheritUnits(unitView);
        }

        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup) {
            IdrefUnitView unitView = new IdrefUnitView(iFunctionalGroup, false);
            InheritUnits(unitView);
        }

        private void InheritFromBaseVariant(VBaseVariant iBaseVariant) {
            IdrefUnitView unitView = new IdrefUnitView(iBaseVariant, false);
            InheritUnits(unitView);
        }

        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant) {
            // Scans every ECU variant in all containers of the root element, so the cost grows
            // with the whole document, not just this parent.
            foreach (VDiagLayerContainer diagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection()) {
                foreach (VDiagLayer diagLayer in diagLayerContainer.DiagLayerCollection()) {
                    VEcuVariant ecuVariant = diagLayer as VEcuVariant;
                    // The variant being built is excluded by reference so its own units are not
                    // read twice.
                    if (ecuVariant != null && ecuVariant != iExceptEcuVariant) {
                        if (ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant) {
                            // Only the sibling's own units are taken, not what it inherits.
                            InheritFromOwn(ecuVariant);
                        }
                    }
                }
            }
        }

        private void InheritUnits(IdrefUnitView iUnitView) {
            foreach (KeyValuePair<string, VUnit> i in iUnitView) {
                Add(i.Value);
            }
        }


        /// <summary>
        /// Add a unit to the view
        /// </summary>
        /// <param name="iElementToAdd"></param>        
        public void Add(VUnit iElementToAdd) {
            string id = iElementToAdd.GetId();
            // A unit with a null ID is ignored rather than stored.
            if (id != null) {
                // Duplicates are silently ignored, which is what gives earlier sources priority
                // over later ones.
                if (!mCollection.ContainsKey(id)) {
                    mCollection.Add(id, iElementToAdd);
                }
            }
        }

        /// <summary>
        /// Removes an Element from the view
        /// </summary>
        /// <param name="iElementToRemove"></param>
        public void Remove(VUnit iElementToRemove) {
            string id = iElementToRemove.GetId();
            if (id != null) {
                // Removes whatever is stored under this unit's ID, even if that is a different
                // unit with the same ID.
                mCollection.Remove(id);
            }
        }

        /// <summary>
        /// Retrieves the element count
        /// </summary>
        /// <returns></returns>
        public int Count() {
            return mCollection.Count;
        }

        /// <summary>
        /// Removes all elements from the view
        /// </summary>
        public void Clear() {
            mCollection.Clear();
        }

        /// <summary>
        /// Tries to find the specified element
        /// </summary>
        /// <param name="iId"></param>
        /// <returns></returns>
        public VUnit Find(string iId) {
            // A null or unknown ID returns null instead of throwing.
            if ((iId != null) && (mCollection.ContainsKey(iId))) {
                return mCollection[iId];
            } else {
                return null;
            }
        }

        /// <summary>
        /// the enumerator for the view
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<string, VUnit>> GetEnumerator() {
            // Enumeration order follows the dictionary and is not guaranteed to match insertion
            // order.
            return mCollection.GetEnumerator();
        }

    } // END OF CLASS
}
