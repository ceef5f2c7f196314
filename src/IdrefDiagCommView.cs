namespace Vector.ODXStudio.ODXLinkTargetViews
{
    using System.Collections;
    using System.Collections.Generic;

    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Manages the collection of DiagComm elements with its IDREF attribute for a given DiagLayer object
    /// </summary>
    [System.Serializable]
    public class IdrefDiagCommView 
    {
        /// <summary>
        /// The unique IDREF collection
        /// </summary>
        private readonly Dictionary<string, VDiagComm> mCollection;

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        public IdrefDiagCommView(VEcuSharedData iEcuSharedData)
            : this(iEcuSharedData, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        public IdrefDiagCommView(VProtocol iProtocol)
            : this(iProtocol, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        public IdrefDiagCommView(VFunctionalGroup iFunctionalGroup)
            : this(iFunctionalGroup, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        public IdrefDiagCommView(VBaseVariant iBaseVariant)
            : this(iBaseVariant, true)
        {
        } 

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        public IdrefDiagCommView(VEcuVariant iEcuVariant)
            : this(iEcuVariant, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDiagCommView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDiagComm>();

            this.InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                this.ImportFromOwn(iEcuSharedData);
            } 
        } 

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDiagCommView(VProtocol iProtocol, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDiagComm>();

            // The protocol's own services and jobs come first, so they take precedence over those
            // of its shared-data parents.
            this.InheritFromOwn(iProtocol);


            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iProtocol.ParentRefCollection();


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
                this.ImportFromOwn(iProtocol);
            } 
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDiagCommView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDiagComm>();

            this.InheritFromOwn(iFunctionalGroup);

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iFunctionalGroup.ParentRefCollection();

                // Protocol parents are walked before shared-data parents in two separate passes.
                // On an ID clash a protocol entry wins.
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
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDiagCommView(VBaseVariant iBaseVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDiagComm>();

            this.InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iBaseVariant.ParentRefCollection();

                // Protocol and functional group refs are handled in one pass, in collection order.
                // The earlier parent wins on a duplicate ID.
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
        /// Initializes a new instance of the IdrefDiagCommView class.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDiagCommView(VEcuVariant iEcuVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDiagComm>();

            this.InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iEcuVariant.ParentRefCollection();

                // The base variant is added before the siblings, so on an ID clash the base
                // variant's entry wins over a sibling ECU variant's.
                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oBveRef = oPaRef as VBaseVariantRef;
                    if (oBveRef != null && oBveRef.HasBaseVariant())
                    { 
                        this.InheritFromBaseVariant(oBveRef.GetBaseVariant());

                        // Siblings contribute only their own declared services and jobs, which
                        // avoids recursing back into this ECU variant.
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
        /// Inherit from all included DiagLayers
        /// </summary>
        /// <param name="iDiagLayer">The specified DiagLayer</param>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            // Shared data has no imports to follow.
            if (!(iDiagLayer is VEcuSharedData))
            { 
                if (iDiagLayer.HasEcuSharedDataLinkCollection())
                { 
                    foreach (VEcuSharedDataLink oEsdLink in iDiagLayer.EcuSharedDataLinkCollection())
                    { 
                        if (oEsdLink.HasEcuSharedData())
                        { 
                            VEcuSharedData oEsd = oEsdLink.GetEcuSharedData();
                            // Imported shared data adds only its own entries and runs last, so an
                            // import never replaces an existing ID.
                            this.InheritFromOwn(oEsd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inherit from included DiagLayer
        /// </summary>
        /// <param name="iDiagLayer">The specified DiagLayer</param>
        private void InheritFromOwn(VDiagLayer iDiagLayer)
        {
            if (iDiagLayer.HasDiagCommProxyCollection())
            {
                foreach (IDiagCommProxy oDiagCommProxy in iDiagLayer.DiagCommProxyCollection())
                {
                    // Only diag services and single-ECU jobs are taken. A proxy of either kind is
                    // still skipped when it is not itself a VDiagComm instance.
                    if (oDiagCommProxy.IsDiagService() || oDiagCommProxy.IsSingleEcuJob())
                    {
                        var oDiagComm = oDiagCommProxy as VDiagComm;
                        if (oDiagComm != null)
                        {
                            this.Add(oDiagComm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inherit from parent Protocol
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            // The nested view is built with imports off, so the parent's linked shared data is not
            // pulled in indirectly.
            IdrefDiagCommView oDiagCommView = new IdrefDiagCommView(iProtocol, false);

            this.InheritDiagComms(oDiagCommView);
        }

        /// <summary>
        /// Inherit from referenced EcuSharedData
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            IdrefDiagCommView oDiagCommView = new IdrefDiagCommView(iEcuSharedData, false);

            this.InheritDiagComms(oDiagCommView);
        }

        /// <summary>
        /// Inherits from parent FunctionalGroup
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefDiagCommView oDiagCommView = new IdrefDiagCommView(iFunctionalGroup, false);

            this.InheritDiagComms(oDiagCommView);
        }

        /// <summary>
        /// Inherits from parent BaseVariant
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefDiagCommView oDiagCommView = new IdrefDiagCommView(iBaseVariant, false);

            this.InheritDiagComms(oDiagCommView);
        }

        /// <summary>
        /// Inherits from all EcuVariants with the same parent BaseVariant as iExceptEcuVariant
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iExceptEcuVariant">The specified EcuVariant</param>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            // Every container under the root is scanned to find ECU variants whose resolved base
            // variant is this exact instance.
            foreach (VDiagLayerContainer oDlContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer oDl in oDlContainer.DiagLayerCollection())
                {
                    var oEcuVariant = oDl as VEcuVariant;
                    // The identity check keeps the variant being built out of its own sibling set.
                    if (oEcuVariant != null && oEcuVariant != iExceptEcuVariant &&
                        ViewHelper.GetBaseVariantForEcuVariant(oEcuVariant) == iBaseVariant)
                    {
                        this.InheritFromOwn(oEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Inherits all diag comms from the specified IDREF DiagComm view
        /// </summary>
        /// <param name="iDiagCommView">The specified IDREF DiagComm view</param>
        private void InheritDiagComms(IdrefDiagCommView iDiagCommView)
        {
            // Dictionary order does not matter here, because the source view holds unique keys and
            // Add keeps the first entry per ID.
            foreach (KeyValuePair<string, VDiagComm> kpDiagComm in iDiagCommView)
            {
                this.Add(kpDiagComm.Value);
            }
        }

        /// <summary>
        /// Adds an element of type VDiagComm
        /// </summary>
        /// <param name="iElementToAdd">The element to be added of type VDiagComm</param>
        public void Add(VDiagComm iElementToAdd)
        {
            // An element with a null ID is ignored, and a repeated ID keeps the earlier element.
            // Together these give the precedence order the constructors rely on.
            string sId = iElementToAdd.GetId();
            if (sId != null && !this.mCollection.ContainsKey(sId))
            {
                this.mCollection.Add(sId, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes an element of type VDiagComm
        /// </summary>
        /// <param name="iElementToRemove">The element to be removed of type VDiagComm</param>
        public void Remove(VDiagComm iElementToRemove)
        {
            // Removal is by ID, so it also drops a different instance that shares this element's
            // ID.
            string sId = iElementToRemove.GetId();
            if (sId != null)
            {
                this.mCollection.Remove(sId);
            }
        }

        /// <summary>
        /// Gets the number of elements of type VDiagComm
        /// </summary>
        /// <returns>The number of elements of type VDiagComm</returns>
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
        /// <returns>An element of type VDiagComm if found, otherwise null</returns>
        public VDiagComm Find(string iId)
        {
            // A null ID returns null instead of letting the dictionary throw.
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
        public IEnumerator<KeyValuePair<string, VDiagComm>> GetEnumerator()
        {
            return this.mCollection.GetEnumerator();
        }
    } 
}
