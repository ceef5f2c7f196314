namespace Vector.ODXStudio.ODXLinkTargetViews
{
    using System.Collections;
    using System.Collections.Generic;

    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Manages the collection of DataObjectProp elements with its IDREF attribute for a given DiagLayer object
    /// </summary>
    [System.Serializable]
    public class IdrefDataObjectPropView : VDopBaseVisitor
    {
        /// <summary>
        /// The unique IDREF collection
        /// </summary>
        private readonly Dictionary<string, VDataObjectProp> mCollection;

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        public IdrefDataObjectPropView(VEcuSharedData iEcuSharedData) 
            : this(iEcuSharedData, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        public IdrefDataObjectPropView(VProtocol iProtocol)
            : this(iProtocol, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        public IdrefDataObjectPropView(VFunctionalGroup iFunctionalGroup)
            : this(iFunctionalGroup, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        public IdrefDataObjectPropView(VBaseVariant iBaseVariant)
            : this(iBaseVariant, true)
        {
        } 

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        public IdrefDataObjectPropView(VEcuVariant iEcuVariant)
            : this(iEcuVariant, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDataObjectPropView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
        {
            // Every constructor must create the dictionary before it collects anything, because
            // Add writes straight into it and the visitor callbacks run during construction.
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            // The shared data's own properties go in first, so under the first-wins rule of Add
            // they win over any imported property with the same ID.
            this.InheritFromOwn(iEcuSharedData);

            // Nested views for inheritance pass false here, so a parent contributes only what it
            // declares and inherits, and never its own imports.
            if (iAddImportObjects)
            {
                this.ImportFromOwn(iEcuSharedData);
            } 
        } 

        /// <summary>
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDataObjectPropView(VProtocol iProtocol, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            this.InheritFromOwn(iProtocol);

            // The protocol's own entries are already in, so a shared-data parent can add only IDs
            // that are still missing.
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
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDataObjectPropView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            this.InheritFromOwn(iFunctionalGroup);

            // Protocol parents are walked in a first pass and shared-data parents in a second,
            // whatever their order in the collection. On a clash, a protocol entry therefore wins
            // over a shared-data entry.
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
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDataObjectPropView(VBaseVariant iBaseVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            this.InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iBaseVariant.ParentRefCollection();

                // Protocol and functional group parents are handled in one pass, in collection
                // order. With two parents that share an ID, the parent listed first supplies the
                // entry.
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


                // Shared-data parents come in a separate second pass. Every protocol and
                // functional group entry has already been claimed by then, so shared data can only
                // fill gaps.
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
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iEcuVariant">The specified EcuVariant</param>
        /// <param name="iAddImportObjects">The flag indicating whether or not import elements are to be added</param>
        public IdrefDataObjectPropView(VEcuVariant iEcuVariant, bool iAddImportObjects)
        {
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            this.InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection oParentRefs = iEcuVariant.ParentRefCollection();

                // For each base variant parent the base variant is added before the sibling ECU
                // variants. On an ID clash the base variant's entry wins over a sibling's.
                foreach (VParentRef oPaRef in oParentRefs)
                {
                    var oBveRef = oPaRef as VBaseVariantRef;
                    if (oBveRef != null && oBveRef.HasBaseVariant())
                    { 
                        this.InheritFromBaseVariant(oBveRef.GetBaseVariant());

                        // Siblings contribute only their own declared properties through
                        // InheritFromOwn, not what they inherit. This keeps the walk from
                        // recursing back into this ECU variant.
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
        /// Initializes a new instance of the IdrefDataObjectPropView class.
        /// </summary>
        /// <param name="iComparamSpec">The specified ComparamSpec</param>
        public IdrefDataObjectPropView(VComparamSpec iComparamSpec)
        {
            // A comparam spec is not a diag layer. Only its direct property collection is read,
            // with no parents, no imports and no visitor, so nested property types are added as
            // they are.
            this.mCollection = new Dictionary<string, VDataObjectProp>();

            if (iComparamSpec.HasDataObjectPropCollection())
            {
                VDataObjectPropCollection oDataObjectProps = iComparamSpec.DataObjectPropCollection();

                foreach (VDataObjectProp oDataObjectProp in oDataObjectProps)
                {
                    this.Add(oDataObjectProp);
                }
            }
        }

        /// <summary>
        /// Inherit from all included DiagLayers
        /// </summary>
        /// <param name="iDiagLayer">The specified DiagLayer</param>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            // Shared data skips imports entirely.
            if (!(iDiagLayer is VEcuSharedData))
            { 
                if (iDiagLayer.HasEcuSharedDataLinkCollection())
                { 
                    foreach (VEcuSharedDataLink oEsdLink in iDiagLayer.EcuSharedDataLinkCollection())
                    { 
                        if (oEsdLink.HasEcuSharedData())
                        { 
                            VEcuSharedData oEsd = oEsdLink.GetEcuSharedData();
                            // Each linked shared data adds only its own properties, not its
                            // parents or links. Because it runs last, an import never replaces an
                            // ID that is already present.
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
            if (iDiagLayer.HasDiagDataDictionarySpec())
            {
                VDiagDataDictionarySpec oDataDictionarySpec = iDiagLayer.GetDiagDataDictionarySpec();

                VDopBaseCollection oDops = oDataDictionarySpec.DopBaseCollection();

                foreach (VDopBase oDop in oDops)
                {
                    // Each entry is dispatched through the visitor. Only VisitDataObjectProp adds
                    // anything; the other DOP kinds are overridden as no-ops, so they are left
                    // out.
                    oDop.Accept(this);
                }
            }
        } 

        /// <summary>
        /// Inherit from parent Protocol
        /// </summary>
        /// <param name="iProtocol">The specified Protocol</param>
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            // A throwaway view built with imports off gathers the protocol together with its own
            // parents. Its entries are then merged in under the first-wins rule.
            IdrefDataObjectPropView oDataObjectPropView = new IdrefDataObjectPropView(iProtocol, false);

            this.InheritDops(oDataObjectPropView);
        }

        /// <summary>
        /// Inherit from referenced EcuSharedData
        /// </summary>
        /// <param name="iEcuSharedData">The specified EcuSharedData</param>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            IdrefDataObjectPropView oDataObjectPropView = new IdrefDataObjectPropView(iEcuSharedData, false);

            this.InheritDops(oDataObjectPropView);
        }

        /// <summary>
        /// Inherits from parent FunctionalGroup
        /// </summary>
        /// <param name="iFunctionalGroup">The specified FunctionalGroup</param>
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefDataObjectPropView oDataObjectPropView = new IdrefDataObjectPropView(iFunctionalGroup, false);

            this.InheritDops(oDataObjectPropView);
        }

        /// <summary>
        /// Inherits from parent BaseVariant
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefDataObjectPropView oDataObjectPropView = new IdrefDataObjectPropView(iBaseVariant, false);

            this.InheritDops(oDataObjectPropView);
        }

        /// <summary>
        /// Inherits from all EcuVariants with the same parent BaseVariant as iExceptEcuVariant
        /// </summary>
        /// <param name="iBaseVariant">The specified BaseVariant</param>
        /// <param name="iExceptEcuVariant">The specified EcuVariant</param>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            // The search covers every layer container under the shared root, not only the base
            // variant's own container. The cost grows with the total number of layers in the
            // document.
            foreach (VDiagLayerContainer oDlContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer oDl in oDlContainer.DiagLayerCollection())
                {
                    var oEcuVariant = oDl as VEcuVariant;
                    // An ECU variant counts as a sibling only if its resolved base variant is this
                    // very instance, compared by reference. The variant being built is left out so
                    // its own entries are not revisited.
                    if (oEcuVariant != null && oEcuVariant != iExceptEcuVariant &&
                        ViewHelper.GetBaseVariantForEcuVariant(oEcuVariant) == iBaseVariant)
                    {
                        this.InheritFromOwn(oEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Inherits all dops from the specified IDREF DataObjectProp view
        /// </summary>
        /// <param name="iDataObjectPropView">The specified IDREF DataObjectProp view</param>
        private void InheritDops(IdrefDataObjectPropView iDataObjectPropView)
        {
            // The enumeration follows dictionary order, which is not guaranteed to match insertion
            // order. That is harmless here because the source view has unique keys and Add skips
            // IDs already present.
            foreach (KeyValuePair<string, VDataObjectProp> kpDataObjectProp in iDataObjectPropView)
            {
                this.Add(kpDataObjectProp.Value);
            }
        }

        /// <summary>
        /// Adds an element of type VDataObjectProp
        /// </summary>
        /// <param name="iElementToAdd">The element to be added of type VDataObjectProp</param>
        public void Add(VDataObjectProp iElementToAdd)
        {
            // The key is the element ID. An element with a null ID is silently dropped, and a
            // duplicate ID keeps the earlier element, so the order of Add calls decides precedence.
            string sId = iElementToAdd.GetId();
            if (sId != null && !this.mCollection.ContainsKey(sId))
            {
                this.mCollection.Add(sId, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes an element of type VDataObjectProp
        /// </summary>
        /// <param name="iElementToRemove">The element to be removed of type VDataObjectProp</param>
        public void Remove(VDataObjectProp iElementToRemove)
        {
            // Removal goes by ID, not by reference. This drops any element stored under the same
            // ID, even if it is a different instance.
            string sId = iElementToRemove.GetId();
            if (sId != null)
            {
                this.mCollection.Remove(sId);
            }
        }

        /// <summary>
        /// Gets the number of elements of type VDataObjectProp
        /// </summary>
        /// <returns>The number of elements of type VDataObjectProp</returns>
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
        /// <returns>An element of type VDataObjectProp if found, otherwise null</returns>
        public VDataObjectProp Find(string iId)
        {
            // A null ID returns null instead of letting the dictionary throw
            // ArgumentNullException.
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
        public IEnumerator<KeyValuePair<string, VDataObjectProp>> GetEnumerator()
        {
            // This public GetEnumerator lets foreach work on the view without an interface, as
            // InheritDops does. Changing the view while enumerating it throws
            // InvalidOperationException.
            return this.mCollection.GetEnumerator();
        }

        /// <summary>
        /// Visit DataObjectProp
        /// </summary>
        /// <param name="visited">The visited item</param>
        public override void VisitDataObjectProp(VDataObjectProp visited)
        {
            this.Add(visited);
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
        }
    } 
}
