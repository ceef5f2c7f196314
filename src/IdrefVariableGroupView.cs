using System;
using System.Collections.Generic;
using System.Collections;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews {

    /// <summary>
    /// Represents the IDREF view for diagcoded types (VVariableGroup). 
    /// Every diag layer has different sets (views)
    /// view semantics for IDREFs are resolved locally inside the view, not inside the ViewCache,
    /// because data must not be shared between different views, because the data is changed, thus the view.
    /// </summary>
    [Serializable]
    public class IdrefVariableGroupView {
        /// <summary>
        /// Keyed by ID; the first variable group stored under an ID wins.
        /// </summary>
        private readonly Dictionary<string, VVariableGroup> mCollection;

        /// <summary>
        /// Constructor for VEcuSharedData - parameter
        /// </summary>
        /// <param name="iEcuSharedData"></param>
        public IdrefVariableGroupView(VEcuSharedData iEcuSharedData) : this(iEcuSharedData, true) {}

        /// <summary>
        /// Constructor for VProtocol - parameter
        /// </summary>
        /// <param name="iProtocol"></param>
        public IdrefVariableGroupView(VProtocol iProtocol) : this(iProtocol, true) {}

        /// <summary>
        /// Constructor for VFunctionalGroup - parameter
        /// </summary>
        /// <param name="iFunctionalGroup"></param>
        public IdrefVariableGroupView(VFunctionalGroup iFunctionalGroup) : this(iFunctionalGroup, true) {}

        /// <summary>
        /// Constructor for VBaseVariant - parameter
        /// </summary>
        /// <param name="iBaseVariant"></param>
        public IdrefVariableGroupView(VBaseVariant iBaseVariant) : this(iBaseVariant, true) {}

        /// <summary>
        /// Constructor for VEcuVariant - parameter
        /// </summary>
        /// <param name="iEcuVariant"></param>
        public IdrefVariableGroupView(VEcuVariant iEcuVariant) : this(iEcuVariant, true) {}

        /// <summary>
        /// Constructor for VEcuSharedData - parameter
        /// </summary>
        /// <param name="iEcuSharedData"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefVariableGroupView(VEcuSharedData iEcuSharedData, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VVariableGroup>();

            // Unlike the unit view, variable groups are read straight from the layer's collection,
            // not from a data dictionary spec.
            InheritFromOwnCollection(iEcuSharedData.VariableGroupCollection());
            if (iAddImportObjects) ImportFromOwn(iEcuSharedData);
        }


        /// <summary>
        /// Constructor for VProtocol - parameter
        /// </summary>
        /// <param name="iProtocol"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefVariableGroupView(VProtocol iProtocol, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VVariableGroup>();

            // A protocol's own variable groups are not read here; only its shared data parents and
            // imports contribute.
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
        public IdrefVariableGroupView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VVariableGroup>();
            // Own groups first, so they take precedence over inherited ones with the same ID.
            InheritFromOwnCollection(iFunctionalGroup.VariableGroupCollection());
            if (iFunctionalGroup.HasParentRefCollection()) {
                VParentRefCollection pc = iFunctionalGroup.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VProtocolRef pr = p as VProtocolRef;
                    if (pr != null && pr.HasProtocol()) {
                        InheritFromProtocol(pr.GetProtocol());
                    }
                }
                // A second pass keeps shared data parents behind every protocol parent.
                foreach (VParentRef p in pc) {
                    VEcuSharedDataRef esdr = p as VEcuSharedDataRef;
                    if (esdr != null && esdr.HasEcuSharedData()) {
                        InheritFromEcuSharedData(esdr.GetEcuSharedData());
                    }
                }
            }
            if (iAddImportObjects) ImportFromOwn(iFunctionalGroup);
        }

        /// <summary>
        /// Constructor for VBaseVariant - parameter
        /// </summary>
        /// <param name="iBaseVariant"></param>
        /// <param name="iAddImportObjects"></param>
        public IdrefVariableGroupView(VBaseVariant iBaseVariant, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VVariableGroup>();
            InheritFromOwnCollection(iBaseVariant.VariableGroupCollection());
            if (iBaseVariant.HasParentRefCollection()) {
                VParentRefCollection pc = iBaseVariant.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VProtocolRef pr = p as VProtocolRef;
                    if (pr != null && pr.HasProtocol()) {
                        InheritFromProtocol(pr.GetProtocol());
                    }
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
        public IdrefVariableGroupView(VEcuVariant iEcuVariant, bool iAddImportObjects) {
            mCollection = new Dictionary<string, VVariableGroup>();
            InheritFromOwnCollection(iEcuVariant.VariableGroupCollection());
            if (iEcuVariant.HasParentRefCollection()) {
                VParentRefCollection pc = iEcuVariant.ParentRefCollection();
                foreach (VParentRef p in pc) {
                    VBaseVariantRef bvr = p as VBaseVariantRef;
                    if (bvr != null && bvr.HasBaseVariant()) {
                        // The base variant is merged before its siblings, so the base variant's
                        // group wins on an ID clash.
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

        private void ImportFromOwn(VDiagLayer iDiagLayer) {
            if (!(iDiagLayer is VEcuSharedData) && iDiagLayer.HasEcuSharedDataLinkCollection()) {
                foreach (VEcuSharedDataLink ecuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection()) {
                    if (ecuSharedDataLink.HasEcuSharedData()) {
                        VEcuSharedData ecuSharedData = ecuSharedDataLink.GetEcuSharedData();
                        // Only the linked layer's own groups are taken, not what it inherits.
                        InheritFromOwnCollection(ecuSharedData.VariableGroupCollection());
                    }
                }
            }
        }

        /// <summary>
        /// inherit the variablegroups from the own layer
        /// </summary>
        /// <param name="variableGroupCollection"></param>
        private void InheritFromOwnCollection(VVariableGroupCollection variableGroupCollection) {
            foreach (VVariableGroup vg in variableGroupCollection) {
                // Null entries in the collection are skipped.
                if (vg != null) {
                    Add(vg);
                }
            }
        }

        private void InheritFromProtocol(VProtocol iProtocol) {
            // Unlike the unit view, parent views here are built with imports, so a parent's linked
            // shared data also reaches this view.
            IdrefVariableGroupView variableGroupView = new IdrefVariableGroupView(iProtocol);
            InheritVariableGroups(variableGroupView);
        }

        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData) {
            IdrefVariableGroupView variableGroupView = new IdrefVariableGroupView(iEcuSharedData);
            InheritVariableGroups(variableGroupView);
        }

        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup) {
            IdrefVariableGroupView variableGroupView = new IdrefVariableGroupView(iFunctionalGroup);
            InheritVariableGroups(variableGroupView);
        }

        private void InheritFromBaseVariant(VBaseVariant iBaseVariant) {
            IdrefVariableGroupView variableGroupView = new IdrefVariableGroupView(iBaseVariant);
            InheritVariableGroups(variableGroupView);
        }

        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant) {
            // Walks every ECU variant in the root element, so the cost grows with the document
            // size.
            foreach (VDiagLayerContainer diagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection()) {
                foreach (VDiagLayer diagLayer in diagLayerContainer.DiagLayerCollection()) {
                    VEcuVariant ecuVariant = diagLayer as VEcuVariant;
                    // The variant being built is excluded by reference so its groups are not added
                    // twice.
                    if (ecuVariant != null && ecuVariant != iExceptEcuVariant) {
                        if (ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant) {
                            InheritFromOwnCollection(ecuVariant.VariableGroupCollection());
                        }
                    }
                }
            }
        }

        private void InheritVariableGroups(IdrefVariableGroupView iIdrefVariableGroupView) {
            foreach (KeyValuePair<string, VVariableGroup> i in iIdrefVariableGroupView) {
                Add(i.Value);
            }
        }

        /// <summary>
        /// Add a variablegroup to the view
        /// </summary>
        /// <param name="iElementToAdd"></param>        
        public void Add(VVariableGroup iElementToAdd) {
            string id = iElementToAdd.GetId();
            // A group with a null ID is ignored; a repeated ID keeps the group stored first.
            if (id != null) {
                if (!mCollection.ContainsKey(id)) {
                    mCollection.Add(id, iElementToAdd);
                }
            }
        }

        /// <summary>
        /// Removes an Element from the view
        /// </summary>
        /// <param name="iElementToRemove"></param>
        public void Remove(VVariableGroup iElementToRemove) {
            string id = iElementToRemove.GetId();
            if (id != null) {
                // Removes whatever is stored under this ID, not necessarily the same instance.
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
        public VVariableGroup Find(string iId) {
            // A null or unknown ID returns null rather than throwing.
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
        public IEnumerator<KeyValuePair<string, VVariableGroup>> GetEnumerator() {
            return mCollection.GetEnumerator();
        }

    } // END OF CLASS
}
