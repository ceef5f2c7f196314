/*
 * Gathers the requests visible from one diagnostic layer into a dictionary keyed by ID, keeping
 * the first request added for each ID and ignoring later duplicates. Each constructor adds the
 * layer's own requests first. It then adds the requests of its parent layers, read through nested
 * views built without imports. Finally, if asked, it adds the requests of the ECU shared data
 * layers the layer imports. Because the first entry wins, that sequence decides which request an
 * ID resolves to. Afterwards the view can be changed with Add, Remove and Clear and queried with
 * Find, Count and enumeration.
 */
using System;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class IdrefRequestView
    {
        /// <summary>
        /// Holds one request per non-null ID: the first one added.
        /// </summary>
        private readonly Dictionary<string, VRequest> mCollection;

        #region IdrefRequestView Constructor
        /// <summary>
        /// These forwarders turn imports on. The internal parent lookups use the two-argument forms
        /// with false, so a parent's imports are never merged.
        /// </summary>
        public IdrefRequestView(VEcuSharedData iEcuSharedData) : this(iEcuSharedData, true) { }
        public IdrefRequestView(VProtocol iProtocol) : this(iProtocol, true) { }
        public IdrefRequestView(VFunctionalGroup iFunctionalGroup) : this(iFunctionalGroup, true) { }
        public IdrefRequestView(VBaseVariant iBaseVariant) : this(iBaseVariant, true) { }
        public IdrefRequestView(VEcuVariant iEcuVariant) : this(iEcuVariant, true) { }
        
        /// <summary>
        /// With no parents to follow, the result is the layer's own requests. ImportFromOwn does
        /// nothing for an ECU shared data layer, so the flag has no effect here.
        /// </summary>
        public IdrefRequestView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VRequest>();

            InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }
        
        public IdrefRequestView(VProtocol iProtocol, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VRequest>();

            InheritFromOwn(iProtocol);

            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iProtocol.ParentRefCollection();

                // ECU shared data parents are merged in reference order. For example, with parents
                // S1 then S2 both defining ID "X", S1's request is kept, unless the protocol
                // defines "X" itself.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;
                    if (lEcuSharedDataRef != null && lEcuSharedDataRef.HasEcuSharedData())
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iProtocol);
            }
        }
        
        public IdrefRequestView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VRequest>();

            InheritFromOwn(iFunctionalGroup);

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iFunctionalGroup.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VProtocolRef lProtocolRef = lParentRef as VProtocolRef;
                    if (lProtocolRef != null && lProtocolRef.HasProtocol())
                    {
                        InheritFromProtocol(lProtocolRef.GetProtocol());
                    }
                }

                // The protocol loop runs to completion before this one, so every ECU shared data
                // parent ranks below every protocol parent, whatever order the references appear
                // in.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;
                    if (lEcuSharedDataRef != null && lEcuSharedDataRef.HasEcuSharedData())
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iFunctionalGroup);
            }
        }
        
        public IdrefRequestView(VBaseVariant iBaseVariant, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VRequest>();

            InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iBaseVariant.ParentRefCollection();

                // Protocol and functional group parents share one pass, so their precedence
                // follows reference order. Shared data parents are held back for the second loop.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VProtocolRef lProtocolRef = lParentRef as VProtocolRef;
                    if (lProtocolRef != null && lProtocolRef.HasProtocol())
                    {
                        InheritFromProtocol(lProtocolRef.GetProtocol());
                    }

                    VFunctionalGroupRef lFunctionalGroupRef = lParentRef as VFunctionalGroupRef;
                    if (lFunctionalGroupRef != null && lFunctionalGroupRef.HasFunctionalGroup())
                    {
                        InheritFromFunctionalGroup(lFunctionalGroupRef.GetFunctionalGroup());
                    }
                }

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;
                    if (lEcuSharedDataRef != null && lEcuSharedDataRef.HasEcuSharedData())
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iBaseVariant);
            }
        }

        public IdrefRequestView(VEcuVariant iEcuVariant, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VRequest>();

            // Own requests go in first and override the base variant, siblings and shared data.
            InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iEcuVariant.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VBaseVariantRef lBaseVariantRef = lParentRef as VBaseVariantRef;
                    if (lBaseVariantRef != null && lBaseVariantRef.HasBaseVariant())
                    {
                        // The base variant is added before sibling ECU variants under the same
                        // base variant, so an inherited request wins over a sibling's own one with
                        // the same ID.
                        InheritFromBaseVariant(lBaseVariantRef.GetBaseVariant());
                        // Siblings contribute only their own requests, not what they inherit
                        // themselves.
                        InheritFromOtherEcuVariants(lBaseVariantRef.GetBaseVariant(), iEcuVariant);
                    }
                }

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;
                    if (lEcuSharedDataRef != null && lEcuSharedDataRef.HasEcuSharedData())
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                // Imports come last, so an imported request only fills IDs that no layer above
                // supplied.
                ImportFromOwn(iEcuVariant);
            }
        }
        #endregion

        /// <summary>
        /// Adds the objects of the ECU shared data layers imported by the given layer
        /// </summary>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            // Shared data layers are skipped, so their import links are never followed. Each
            // imported layer adds only its own requests, without its parents.
            if (!(iDiagLayer is VEcuSharedData) && iDiagLayer.HasEcuSharedDataLinkCollection())
            {
                foreach (VEcuSharedDataLink lImportLink in iDiagLayer.EcuSharedDataLinkCollection())
                {
                    if (lImportLink.HasEcuSharedData())
                    {
                        VEcuSharedData lImportLayer = lImportLink.GetEcuSharedData();
                        InheritFromOwn(lImportLayer);
                    }
                }
            }
        }

        private void InheritFromOwn(VDiagLayer iDiagLayer)
        {
            // Every request in the collection is taken with no type filter, and a layer without a
            // request collection adds nothing.
            if (iDiagLayer.HasRequestCollection())
            {
                foreach (VRequest lRequest in iDiagLayer.RequestCollection())
                {
                    Add(lRequest);
                }
            }
        }

        private void InheritFromProtocol(VProtocol iProtocol)
        {
            // Built with imports off, so the protocol's own and parent requests are included but
            // not the shared data it imports.
            IdrefRequestView lRequestView = new IdrefRequestView(iProtocol, false);

            InheritRequests(lRequestView);
        }
        
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            IdrefRequestView lRequestView = new IdrefRequestView(iEcuSharedData, false);

            InheritRequests(lRequestView);
        }
        
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefRequestView lRequestView = new IdrefRequestView(iFunctionalGroup, false);

            InheritRequests(lRequestView);
        }
        
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefRequestView lRequestView = new IdrefRequestView(iBaseVariant, false);

            InheritRequests(lRequestView);
        }

        /// <summary>
        /// Scans every layer of every container under the root element, not just layers linked to
        /// the base variant. It keeps ECU variants other than the excluded one whose base variant,
        /// as resolved by ViewHelper, compares equal to the given one. The first sibling reached
        /// wins a shared ID.
        /// </summary>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            foreach (VDiagLayerContainer lDiagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer lDiagLayer in lDiagLayerContainer.DiagLayerCollection())
                {
                    VEcuVariant lEcuVariant = lDiagLayer as VEcuVariant;
                    if (lEcuVariant != null && lEcuVariant != iExceptEcuVariant && ViewHelper.GetBaseVariantForEcuVariant(lEcuVariant) == iBaseVariant)
                    {
                        InheritFromOwn(lEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Goes through Add, so entries already present are not replaced by the parent's.
        /// </summary>
        private void InheritRequests(IdrefRequestView iRequestView)
        {
            foreach (KeyValuePair<string, VRequest> item in iRequestView)
            {
                Add(item.Value);
            }
        }
        
        public void Add(VRequest iElementToAdd)
        {
            // Example: if the own layer adds ID "R1" and a parent view later offers another "R1",
            // ContainsKey is true and the parent's request is dropped. A null ID is skipped
            // because Dictionary rejects null keys.
            string lId = iElementToAdd.GetId();
			
            if ((lId != null) && (!mCollection.ContainsKey(lId)))
            {
                mCollection.Add(lId, iElementToAdd);
            }
        }
        
        public void Remove(VRequest iElementToRemove)
        {
            // Removes whatever is stored under this ID, even if it is a different object from the
            // one passed.
            string lId = iElementToRemove.GetId();

            if (lId != null)
            {
                mCollection.Remove(lId);
            }
        }
		
		public int Count()
		{
			return mCollection.Count;
		}

        public void Clear()
        {
            mCollection.Clear();
        }
        
        public VRequest Find(string iId)
        {
            // Guards ContainsKey, which throws on null. Both a null ID and a missing ID return
            // null.
            if ((iId != null) && (mCollection.ContainsKey(iId)))
            {
                return mCollection[iId];
            }

            return null;
        }
        
        public IEnumerator<KeyValuePair<string, VRequest>> GetEnumerator()
        {
            // Modifying the view during enumeration makes this enumerator throw
            // InvalidOperationException.
            return mCollection.GetEnumerator();
        }
    }
}
