/*
 * Collects, under their IDs, the diagnostic variables that a given layer can reach: its own
 * variables, variables inherited along its parent references, those of sibling ECU variants, and
 * those of linked ECU shared data. Variables are taken from each layer's proxy collection, keeping
 * only entries that report themselves as variables and are VDiagVariable objects. Add keeps the
 * first variable for an ID, so the order in which each constructor gathers its sources decides
 * which one wins. Parents are resolved by building a nested view for each and copying its entries,
 * which recurses up the parent chain.
 */
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;


namespace Vector.ODXStudio.ODXLinkTargetViews
{
    /// <summary>
    /// This type does not implement IEnumerable, but foreach over it still works because C# binds
    /// to the public GetEnumerator method by pattern.
    /// </summary>
    [System.Serializable()]
    public class IdrefDiagVariableView
    {
        /// <summary>
        /// Maps variable ID to the first variable added with that ID; null IDs are never stored.
        /// </summary>
        private readonly Dictionary<string, VDiagVariable> mCollection;


        /// <summary>
        /// The one-argument constructors pass true and are also used by the Inherit helpers below,
        /// so nested parent views include the variables of the parent's linked ECU shared data.
        /// </summary>
        public IdrefDiagVariableView(VEcuSharedData iEcuSharedData)
            : this(iEcuSharedData, true)
        { }

        public IdrefDiagVariableView(VProtocol iProtocol)
            : this(iProtocol, true)
        { }

        public IdrefDiagVariableView(VFunctionalGroup iFunctionalGroup)
            : this(iFunctionalGroup, true)
        { }

        public IdrefDiagVariableView(VBaseVariant iBaseVariant)
            : this(iBaseVariant, true)
        { }

        public IdrefDiagVariableView(VEcuVariant iEcuVariant)
            : this(iEcuVariant, true)
        { }


        /// <summary>
        /// The layer's own variables come first, then those of linked ECU shared data;
        /// ImportFromOwn adds nothing for this type, so the flag does not change the result.
        /// </summary>
        public IdrefDiagVariableView(VEcuSharedData iEcuSharedData , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagVariable>();

            InheritFromOwnCollection(iEcuSharedData.DiagVariableProxyCollection());

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }


        /// <summary>
        /// This constructor does not read the protocol's own proxy collection. The view holds the
        /// variables of its ECU shared data parents, in reference order, followed by those of its
        /// linked ECU shared data.
        /// </summary>
        public IdrefDiagVariableView(VProtocol iProtocol , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagVariable>();

            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iProtocol.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VEcuSharedDataRef parentRefEcuSharedData = parentRef as VEcuSharedDataRef;
                    if ((parentRefEcuSharedData != null) &&
                        (parentRefEcuSharedData.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(parentRefEcuSharedData.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iProtocol);
            }
        }


        /// <summary>
        /// Own variables come first, so they win over any inherited variable with the same ID;
        /// protocol parents follow, then ECU shared data parents, then imports.
        /// </summary>
        public IdrefDiagVariableView(VFunctionalGroup iFunctionalGroup , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagVariable>();

            InheritFromOwnCollection(iFunctionalGroup.DiagVariableProxyCollection());

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iFunctionalGroup.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VProtocolRef parentRefProtocol = parentRef as VProtocolRef;
                    if ((parentRefProtocol != null) &&
                        (parentRefProtocol.HasProtocol()))
                    {
                        InheritFromProtocol(parentRefProtocol.GetProtocol());
                    }
                }

                // This separate second pass makes every protocol's variables precede every ECU
                // shared data variable, whatever the order of the references.
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VEcuSharedDataRef parentRefEcuSharedData = parentRef as VEcuSharedDataRef;
                    if ((parentRefEcuSharedData != null) &&
                        (parentRefEcuSharedData.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(parentRefEcuSharedData.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iFunctionalGroup);
            }
        }


        /// <summary>
        /// Example: if the base variant defines variable ID "X" and a referenced protocol also
        /// yields "X", the base variant's own object is stored, because it is added at the start
        /// and later adds of "X" are skipped.
        /// </summary>
        public IdrefDiagVariableView(VBaseVariant iBaseVariant , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagVariable>();

            InheritFromOwnCollection(iBaseVariant.DiagVariableProxyCollection());

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iBaseVariant.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)   // First: Protocols and Functional Groups since those can override ECU-Shared Data objects;
                                                                        //        inheritance order is reverse.
                {
                    VProtocolRef parentRefProtocol = parentRef as VProtocolRef;
                    if ((parentRefProtocol != null) &&
                        (parentRefProtocol.HasProtocol()))
                    {
                        InheritFromProtocol(parentRefProtocol.GetProtocol());
                    }

                    VFunctionalGroupRef parentRefFunctionalGroup = parentRef as VFunctionalGroupRef;
                    if ((parentRefFunctionalGroup != null) &&
                        (parentRefFunctionalGroup.HasFunctionalGroup()))
                    {
                        InheritFromFunctionalGroup(parentRefFunctionalGroup.GetFunctionalGroup());
                    }
                }

                foreach (VParentRef parentRef in parentRefCollection)   // Second: ECU-Shared Data.
                {
                    VEcuSharedDataRef parentRefEcuSharedData = parentRef as VEcuSharedDataRef;
                    if ((parentRefEcuSharedData != null) &&
                        (parentRefEcuSharedData.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(parentRefEcuSharedData.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iBaseVariant);
            }
        }


        /// <summary>
        /// The order is own variables, then, for each base variant reference, its full view and the
        /// own variables of its sibling ECU variants, then ECU shared data parents, then imports.
        /// </summary>
        public IdrefDiagVariableView(VEcuVariant iEcuVariant , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagVariable>();

            InheritFromOwnCollection(iEcuVariant.DiagVariableProxyCollection());

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iEcuVariant.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VBaseVariantRef parentRefBaseVariant = parentRef as VBaseVariantRef;
                    if ((parentRefBaseVariant != null) &&
                        (parentRefBaseVariant.HasBaseVariant()))
                    {
                        // Variables of the base variant are added before those of sibling ECU
                        // variants. A base-variant variable therefore wins over a sibling's
                        // variable with the same ID.
                        InheritFromBaseVariant(parentRefBaseVariant.GetBaseVariant());
                        InheritFromOtherEcuVariants(parentRefBaseVariant.GetBaseVariant(), iEcuVariant);
                    }
                }

                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VEcuSharedDataRef parentRefEcuSharedData = parentRef as VEcuSharedDataRef;
                    if ((parentRefEcuSharedData != null) &&
                        (parentRefEcuSharedData.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(parentRefEcuSharedData.GetEcuSharedData());
                    }
                }
            }

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuVariant);
            }
        }



        /// <summary>
        /// Adds the variables of each resolved ECU shared data link; the links of an ECU shared
        /// data layer itself are not followed.
        /// </summary>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            if (!(iDiagLayer is VEcuSharedData))
            {
                if (iDiagLayer.HasEcuSharedDataLinkCollection())
                {
                    foreach (VEcuSharedDataLink sharedDataLink in iDiagLayer.EcuSharedDataLinkCollection())
                    {
                        if (sharedDataLink.HasEcuSharedData())
                        {
                            VEcuSharedData sharedData = sharedDataLink.GetEcuSharedData();
                            this.InheritFromOwnCollection(sharedData.DiagVariableProxyCollection());
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// An entry must both report IsDiagVariable and cast to VDiagVariable; a proxy that passes
        /// the first check but fails the cast is skipped.
        /// </summary>
        private void InheritFromOwnCollection(VDiagVariableProxyCollection diagVariableProxyCollection)
        {
            foreach (IDiagVariableProxy diagVariableProxy in diagVariableProxyCollection)
            {
                if (diagVariableProxy.IsDiagVariable())
                {
                    VDiagVariable variable = diagVariableProxy as VDiagVariable;
                    if (variable != null)
                    {
                        Add(variable);
                    }
                }
            }
        }
        

        /// <summary>
        /// Uses the importing constructor, so the copied view also carries the parent's linked ECU
        /// shared data variables, along with the parent's own ancestors through recursion.
        /// </summary>
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            var view = new IdrefDiagVariableView(iProtocol);
            InheritDiagVariables(view);
        }
        
        
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            var view = new IdrefDiagVariableView(iEcuSharedData);
            InheritDiagVariables(view);
        }

        
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            var view = new IdrefDiagVariableView(iFunctionalGroup);
            InheritDiagVariables(view);
        }

        
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            var view = new IdrefDiagVariableView(iBaseVariant);
            InheritDiagVariables(view);
        }

        
        /// <summary>
        /// Scans all containers under the base variant's root element and adds only each matching
        /// sibling's own proxy-collection variables, not what the sibling inherits or imports. The
        /// excluded variant's variables were already added by its own constructor.
        /// </summary>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant , VEcuVariant iExceptEcuVariant )
        {
            foreach (VDiagLayerContainer diagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer diagLayer in diagLayerContainer.DiagLayerCollection())
                {
                    VEcuVariant ecuVariant = diagLayer as VEcuVariant;
                    if ((ecuVariant != null) &&
                        (ecuVariant != iExceptEcuVariant) &&
                        (ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant))
                    {
                        InheritFromOwnCollection(ecuVariant.DiagVariableProxyCollection());
                    }
                }
            }
        }


        /// <summary>
        /// Goes through Add, so variables already present keep precedence over the copied view's
        /// entries.
        /// </summary>
        private void InheritDiagVariables(IdrefDiagVariableView iIdrefDiagVariableView)
        {
            foreach (KeyValuePair<string, VDiagVariable> item in iIdrefDiagVariableView)
            {
                Add(item.Value);
            }
        }


        /// <summary>
        /// A null ID drops the variable, and an existing ID leaves the stored variable in place, so
        /// the first source to supply an ID wins.
        /// </summary>
        public void Add(VDiagVariable iElementToAdd)
        {
            string key = iElementToAdd.GetId();
            if ((key != null) &&
                ! mCollection.ContainsKey(key))
            {
                mCollection.Add(key , iElementToAdd);
            }
        }

        /// <summary>
        /// Removes the entry with the same ID even if it holds a different variable object; a null
        /// or unknown ID does nothing.
        /// </summary>
        public void Remove(VDiagVariable iElementToRemove)
        {
            string key = iElementToRemove.GetId();
            if (key != null)
            {
                mCollection.Remove(key);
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


        /// <summary>
        /// Returns null for a null ID as well as for an unknown one.
        /// </summary>
        public VDiagVariable Find(string iId)
        {
            if ((iId != null) &&
                mCollection.ContainsKey(iId))
            {
                return mCollection[iId];
            }

            return null;
        }


        /// <summary>
        /// Adding to the view while this enumerator is in use makes it throw, and the order follows
        /// the dictionary, not necessarily insertion.
        /// </summary>
        public IEnumerator<KeyValuePair<string, VDiagVariable>> GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
    }
}
