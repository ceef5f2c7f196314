/*
 * Collects the positive responses visible from one diagnostic layer into a dictionary keyed by ID.
 * The first response added for an ID is kept and later ones with the same ID are ignored. Each
 * constructor adds the layer's own positive responses first, then those reachable through its
 * parent references, then, when asked, those of the ECU shared data layers the layer imports, so
 * this order sets precedence. Parent layers are read by building a nested view for each one with
 * imports turned off and copying its entries, so only the starting layer's imports are added. The
 * result can then be edited with Add, Remove and Clear and read through Find, Count and
 * enumeration.
 */
using System;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class IdrefPosResponseView
    {
        /// <summary>
        /// Maps each response ID to the first positive response seen with that ID. Null IDs are
        /// never stored, because Add skips them.
        /// </summary>
        private readonly Dictionary<string, VPosResponse> mCollection;

        #region IdrefPosResponseView Constructor
        /// <summary>
        /// The one-argument constructors turn imports on. The private Inherit* helpers call the
        /// two-argument forms with false, so a parent's imported shared data never reaches this
        /// view.
        /// </summary>
        public IdrefPosResponseView(VEcuSharedData iEcuSharedData) : this(iEcuSharedData, true) { }
        public IdrefPosResponseView(VProtocol iProtocol) : this(iProtocol, true) { }
        public IdrefPosResponseView(VFunctionalGroup iFunctionalGroup) : this(iFunctionalGroup, true) { }
        public IdrefPosResponseView(VBaseVariant iBaseVariant) : this(iBaseVariant, true) { }
        public IdrefPosResponseView(VEcuVariant iEcuVariant) : this(iEcuVariant, true) { }
        
        /// <summary>
        /// An ECU shared data layer has no parent references to follow here, so only its own
        /// positive responses are taken. With imports on, ImportFromOwn adds nothing because it
        /// skips ECU shared data layers.
        /// </summary>
        public IdrefPosResponseView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VPosResponse>();

            InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }
        
        /// <summary>
        /// For a protocol, own responses come first, then each ECU shared data parent in reference
        /// order, then imports. For example, if the protocol and a shared data parent both define
        /// ID "A", the protocol's own response is kept.
        /// </summary>
        public IdrefPosResponseView(VProtocol iProtocol, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VPosResponse>();

            InheritFromOwn(iProtocol);

            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iProtocol.ParentRefCollection();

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
        
        public IdrefPosResponseView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VPosResponse>();

            InheritFromOwn(iFunctionalGroup);

            // Protocol parents are merged in a full pass before any ECU shared data parent. Every
            // protocol response therefore outranks a shared data response with the same ID,
            // wherever the references sit in the collection.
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
        
        public IdrefPosResponseView(VBaseVariant iBaseVariant, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VPosResponse>();

            InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iBaseVariant.ParentRefCollection();

                // Protocol and functional group parents are merged in one pass in reference order,
                // so whichever parent comes first wins a shared ID. A functional group's nested
                // view already contains its own protocol and shared data parents' responses.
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

        /// <summary>
        /// An ECU variant also sees the responses of sibling ECU variants under the same base
        /// variant, added after the base variant's own view.
        /// </summary>
        public IdrefPosResponseView(VEcuVariant iEcuVariant, bool iAddImportObjects)
        {
            mCollection = new Dictionary<string, VPosResponse>();

            // The ECU variant's own responses are added first, so they override everything reached
            // through the base variant, the siblings and the shared data.
            InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iEcuVariant.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VBaseVariantRef lBaseVariantRef = lParentRef as VBaseVariantRef;
                    if (lBaseVariantRef != null && lBaseVariantRef.HasBaseVariant())
                    {
                        // The base variant is added before the siblings, so an inherited response
                        // takes precedence over a sibling's with the same ID. Only the
                        // siblings' own responses are taken, not what they inherit.
                        InheritFromBaseVariant(lBaseVariantRef.GetBaseVariant());
                        InheritFromOtherEcuVariants(lBaseVariantRef.GetBaseVariant(), iEcuVariant);
                    }
                }

                // ECU shared data parents are merged only after the base variant and all siblings,
                // so they rank below both and above the imports only.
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
                ImportFromOwn(iEcuVariant);
            }
        }
        #endregion

        /// <summary>
        /// Adds the objects of the ECU shared data layers imported by the given layer
        /// </summary>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            // Shared data layers are skipped, so a shared data view never pulls in further shared
            // data through import links. Imported layers are read with InheritFromOwn, so their
            // parents are not followed, and their entries only fill IDs still free.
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

        /// <summary>
        /// Filters the layer's response collection down to positive responses; other response kinds
        /// are ignored.
        /// </summary>
        private void InheritFromOwn(VDiagLayer iDiagLayer)
        {
            foreach (VResponse lResponse in iDiagLayer.ResponseCollection())
            {
                if (lResponse is VPosResponse)
                {
                    Add(lResponse as VPosResponse);
                }
            }
        }

        private void InheritFromProtocol(VProtocol iProtocol)
        {
            // The nested view is built with imports off, so the protocol's own and parent
            // responses come in but its imported shared data does not.
            IdrefPosResponseView lPositiveResponseView = new IdrefPosResponseView(iProtocol, false);

            InheritPosResponses(lPositiveResponseView);
        }
        
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            IdrefPosResponseView lPositiveResponseView = new IdrefPosResponseView(iEcuSharedData, false);

            InheritPosResponses(lPositiveResponseView);
        }
        
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefPosResponseView lPositiveResponseView = new IdrefPosResponseView(iFunctionalGroup, false);

            InheritPosResponses(lPositiveResponseView);
        }
        
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefPosResponseView lPositiveResponseView = new IdrefPosResponseView(iBaseVariant, false);

            InheritPosResponses(lPositiveResponseView);
        }

        /// <summary>
        /// Walks every layer in every container of the root element. It takes the own responses of
        /// each ECU variant, except the excluded one, whose base variant as resolved by ViewHelper
        /// compares equal to the given one. Layers are visited in collection order, so among
        /// siblings the first one reached wins a shared ID.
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
        /// Copies entries through Add, so any ID already present keeps its entry. The public
        /// GetEnumerator lets foreach work here even though the class implements no enumerable
        /// interface.
        /// </summary>
        private void InheritPosResponses(IdrefPosResponseView iPosResponseView)
        {
            foreach (KeyValuePair<string, VPosResponse> item in iPosResponseView)
            {
                Add(item.Value);
            }
        }
        
        public void Add(VPosResponse iElementToAdd)
        {
            // Keeping the first entry per ID is what gives earlier-added layers precedence in the
            // constructors. A null ID is skipped because Dictionary rejects null keys with an
            // exception.
            string lId = iElementToAdd.GetId();

            if ((lId != null) && (!mCollection.ContainsKey(lId)))
            {
                mCollection.Add(lId, iElementToAdd);
            }
        }

        public void Remove(VPosResponse iElementToRemove)
        {
            // Removal is by ID only, so whatever response is stored under that ID is removed, even
            // if it is a different object from the one passed.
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
        
        public VPosResponse Find(string iId)
        {
            // The null check is needed because ContainsKey throws on a null key. A null ID and an
            // unknown ID both return null.
            if ((iId != null) && (mCollection.ContainsKey(iId)))
            {
                return mCollection[iId];
            }

            return null;
        }
        
        public IEnumerator<KeyValuePair<string, VPosResponse>> GetEnumerator()
        {
            // Changing the view through Add, Remove or Clear while this enumerator is in use makes
            // the dictionary enumerator throw InvalidOperationException.
            return mCollection.GetEnumerator();
        }
    }
}
