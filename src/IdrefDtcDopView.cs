namespace Vector.ODXStudio.ODXLinkTargetViews
{
    using System.Collections.Generic;

    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Manages the collection of DTC-DOPs with its IDREF attribute for a given DiagLayer object
    /// </summary>
    [System.Serializable]
    public class IdrefDtcDopView : VDopBaseVisitor
    {
        /// <summary>
        /// The unique IDREF collection
        /// </summary>
        private readonly Dictionary<string, VDtcDop> mCollection;

        /// <summary>
        /// Initializes a new instance of the IdrefDtcDopView class.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        public IdrefDtcDopView(VEcuSharedData iEcuSharedData)
            : this(iEcuSharedData, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDtcDopView class.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        public IdrefDtcDopView(VProtocol iProtocol)
            : this(iProtocol, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDtcDopView class.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        public IdrefDtcDopView(VFunctionalGroup iFunctionalGroup)
            : this(iFunctionalGroup, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDtcDopView class.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        public IdrefDtcDopView(VBaseVariant iBaseVariant)
            : this(iBaseVariant, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDtcDopView class.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        public IdrefDtcDopView(VEcuVariant iEcuVariant)
            : this(iEcuVariant, true)
        {
        }

        /// <summary>
        /// Own DOPs, then the imports if requested.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDtcDopView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDtcDop>();

            this.InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iEcuSharedData);
            }
        }

        /// <summary>
        /// Own DOPs, then the shared-data parents, then the imports if requested.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDtcDopView(VProtocol iProtocol, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDtcDop>();

            this.InheritFromOwn(iProtocol);

            if (iProtocol.HasParentRefCollection())
            {
                foreach (VParentRef oPaRef in iProtocol.ParentRefCollection())
                {
                    var oEsdRef = oPaRef as VEcuSharedDataRef;
                    if (oEsdRef != null && oEsdRef.HasEcuSharedData())
                    {
                        this.InheritFromEcuSharedData(oEsdRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iProtocol);
            }
        }

        /// <summary>
        /// Own DOPs, then all protocol parents, then all shared-data parents, then the imports if requested.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDtcDopView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDtcDop>();

            this.InheritFromOwn(iFunctionalGroup);

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iFunctionalGroup.ParentRefCollection();

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oProRef = oPaRef as VProtocolRef;
                    if (oProRef != null && oProRef.HasProtocol())
                    {
                        this.InheritFromProtocol(oProRef.GetProtocol());
                    }
                }

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oEsdRef = oPaRef as VEcuSharedDataRef;
                    if (oEsdRef != null && oEsdRef.HasEcuSharedData())
                    {
                        this.InheritFromEcuSharedData(oEsdRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iFunctionalGroup);
            }
        }

        /// <summary>
        /// Own DOPs, then protocol and functional group parents in list order, then all shared-data
        /// parents, then the imports if requested.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDtcDopView(VBaseVariant iBaseVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDtcDop>();

            this.InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iBaseVariant.ParentRefCollection();

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oProRef = oPaRef as VProtocolRef;
                    if (oProRef != null && oProRef.HasProtocol())
                    {
                        this.InheritFromProtocol(oProRef.GetProtocol());
                    }

                    var oFnsRef = oPaRef as VFunctionalGroupRef;
                    if (oFnsRef != null && oFnsRef.HasFunctionalGroup())
                    {
                        this.InheritFromFunctionalGroup(oFnsRef.GetFunctionalGroup());
                    }
                }

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oEsdRef = oPaRef as VEcuSharedDataRef;
                    if (oEsdRef != null && oEsdRef.HasEcuSharedData())
                    {
                        this.InheritFromEcuSharedData(oEsdRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iBaseVariant);
            }
        }

        /// <summary>
        /// Own DOPs, then for each base variant parent its other ECU variants and itself, then all
        /// shared-data parents, then the imports if requested.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDtcDopView(VEcuVariant iEcuVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDtcDop>();

            this.InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iEcuVariant.ParentRefCollection();

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oBveRef = oPaRef as VBaseVariantRef;
                    if (oBveRef != null && oBveRef.HasBaseVariant())
                    {
                        this.InheritFromBaseVariant(oBveRef.GetBaseVariant());

                        this.InheritFromOtherEcuVariants(oBveRef.GetBaseVariant(), iEcuVariant);
                    }
                }

                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oEsdRef = oPaRef as VEcuSharedDataRef;
                    if (oEsdRef != null && oEsdRef.HasEcuSharedData())
                    {
                        this.InheritFromEcuSharedData(oEsdRef.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iEcuVariant);
            }
        }

        /// <summary>
        /// Adds the own DOPs of every linked EcuSharedData; shared data itself imports nothing.
        /// </summary>
        /// <param name="iDiagLayer">The specified DiagLayer</param>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            if (!(iDiagLayer is VEcuSharedData) && iDiagLayer.HasEcuSharedDataLinkCollection())
            {
                foreach (VEcuSharedDataLink oEsdLink in iDiagLayer.EcuSharedDataLinkCollection())
                {
                    if (oEsdLink.HasEcuSharedData())
                    {
                        this.InheritFromOwn(oEsdLink.GetEcuSharedData());
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches each DOP of the layer's own data dictionary through the visitor; only
        /// VisitDtcDop adds.
        /// </summary>
        /// <param name="iDiagLayer">The specified DiagLayer</param>
        private void InheritFromOwn(VDiagLayer iDiagLayer)
        {
            if (iDiagLayer.HasDiagDataDictionarySpec())
            {
                foreach (VDopBase oDop in iDiagLayer.GetDiagDataDictionarySpec().DopBaseCollection())
                {
                    oDop.Accept(this);
                }
            }
        }

        /// <summary>
        /// Inherit from parent Protocol, without its imports
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            this.InheritDops(new IdrefDtcDopView(iProtocol, false));
        }

        /// <summary>
        /// Inherit from referenced EcuSharedData, without its imports
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            this.InheritDops(new IdrefDtcDopView(iEcuSharedData, false));
        }

        /// <summary>
        /// Inherits from parent FunctionalGroup, without its imports
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            this.InheritDops(new IdrefDtcDopView(iFunctionalGroup, false));
        }

        /// <summary>
        /// Inherits from parent BaseVariant, without its imports
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            this.InheritDops(new IdrefDtcDopView(iBaseVariant, false));
        }

        /// <summary>
        /// Inherits the own DOPs of all EcuVariants with the same parent BaseVariant as iExceptEcuVariant
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iExceptEcuVariant">The specified EcuVariant</param>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            foreach (VDiagLayerContainer oDlContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer oDl in oDlContainer.DiagLayerCollection())
                {
                    var oEcuVariant = oDl as VEcuVariant;
                    if (oEcuVariant != null && oEcuVariant != iExceptEcuVariant &&
                        ViewHelper.GetBaseVariantForEcuVariant(oEcuVariant) == iBaseVariant)
                    {
                        this.InheritFromOwn(oEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Inherits all DTC-DOPs from the specified IDREF DtcDop view
        /// </summary>
        /// <param name="iDtcDopView">The specified IDREF DtcDop view</param>
        private void InheritDops(IdrefDtcDopView iDtcDopView)
        {
            foreach (KeyValuePair<string, VDtcDop> kpDop in iDtcDopView)
            {
                this.Add(kpDop.Value);
            }
        }

        /// <summary>
        /// Adds an element of type VDtcDop; a null ID is dropped and the first element per ID wins
        /// </summary>
        /// <param name="iElementToAdd">The element to be added of type VDtcDop</param>
        public void Add(VDtcDop iElementToAdd)
        {
            string sId = iElementToAdd.GetId();
            if (sId != null && !this.mCollection.ContainsKey(sId))
            {
                this.mCollection.Add(sId, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes the element stored under the ID of the specified element
        /// </summary>
        /// <param name="iElementToRemove">The element to be removed of type VDtcDop</param>
        public void Remove(VDtcDop iElementToRemove)
        {
            string sId = iElementToRemove.GetId();
            if (sId != null)
            {
                this.mCollection.Remove(sId);
            }
        }

        /// <summary>
        /// Gets the number of elements of type VDtcDop
        /// </summary>
        /// <returns>The number of elements of type VDtcDop</returns>
        public int Count()
        {
            return this.mCollection.Count;
        }

        /// <summary>
        /// Removes all elements
        /// </summary>
        public void Clear()
        {
            this.mCollection.Clear();
        }

        /// <summary>
        /// Finds an element with specified identifier
        /// </summary>
        /// <param name="iId">The specific identifier</param>
        /// <returns>An element of type VDtcDop if found, otherwise null</returns>
        public VDtcDop Find(string iId)
        {
            if (iId != null && this.mCollection.ContainsKey(iId))
            {
                return this.mCollection[iId];
            }
            return null;
        }

        /// <summary>
        /// Gets the collection's enumerator for use in "foreach" loops
        /// </summary>
        /// <returns>The collection enumerator</returns>
        public IEnumerator<KeyValuePair<string, VDtcDop>> GetEnumerator()
        {
            return this.mCollection.GetEnumerator();
        }

        /// <summary>
        /// Visit DataObjectProp
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitDataObjectProp(VDataObjectProp visited)
        {
        }

        /// <summary>
        /// Visit Structure
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitStructure(VStructure visited)
        {
        }

        /// <summary>
        /// Visit EnvData
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitEnvData(VEnvData visited)
        {
        }

        /// <summary>
        /// Visit EnvDataDesc
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitEnvDataDesc(VEnvDataDesc visited)
        {
        }

        /// <summary>
        /// Visit StaticField
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitStaticField(VStaticField visited)
        {
        }

        /// <summary>
        /// Visit DynamicLengthField
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitDynamicLengthField(VDynamicLengthField visited)
        {
        }

        /// <summary>
        /// Visit DynamicEndmarkerField
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitDynamicEndmarkerField(VDynamicEndmarkerField visited)
        {
        }

        /// <summary>
        /// Visit EndOfPduField
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitEndOfPduField(VEndOfPduField visited)
        {
        }

        /// <summary>
        /// Visit Mux
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitMux(VMux visited)
        {
        }

        /// <summary>
        /// Visit DtcDop
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitDtcDop(VDtcDop visited)
        {
            this.Add(visited);
        }
    }
}
