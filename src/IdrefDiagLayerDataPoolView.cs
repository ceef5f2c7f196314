/*
 * Collects, under their IDs, the diagnostic layers that a given layer can reach: the layer itself,
 * the layers it inherits from through its parent references, and the ECU shared data it imports
 * through links. Each two-argument constructor fills the dictionary in a fixed order, and Add
 * keeps the first entry for an ID, so the order of calls decides which layer is kept when IDs
 * repeat. Parents are resolved by building a nested view with imports turned off and copying its
 * entries, which walks the parent chain recursively. Create picks a constructor by the layer's
 * runtime type, and the visitor overrides let a traversal add layers directly.
 */
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;


namespace Vector.ODXStudio.ODXLinkTargetViews
{
    /// <summary>
    /// Serves both as a lookup of layers by ID and, through the visitor overrides, as a sink to
    /// which each visited layer of the five kinds is added.
    /// </summary>
    [System.Serializable()]
    public class IdrefDiagLayerDataPoolView : VDiagLayerVisitor, IEnumerable<KeyValuePair<string, VDiagLayer>>
    {
        /// <summary>
        /// Maps layer ID to layer. IDs are never null here, and each ID holds the first layer added
        /// for it, because Add skips null and repeated keys.
        /// </summary>
        private readonly Dictionary<string, VDiagLayer> mCollection;


        /// <summary>
        /// The one-argument constructors pass true, so the view also contains the ECU shared data
        /// the layer links to; the Inherit helpers below pass false instead.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VEcuSharedData iEcuSharedData)
            : this(iEcuSharedData , true )
        { }

        public IdrefDiagLayerDataPoolView(VProtocol iProtocol)
            : this(iProtocol, true)
        { }

        public IdrefDiagLayerDataPoolView(VFunctionalGroup iFunctionalGroup)
            : this(iFunctionalGroup, true)
        { }

        public IdrefDiagLayerDataPoolView(VBaseVariant iBaseVariant)
            : this(iBaseVariant, true)
        { }

        public IdrefDiagLayerDataPoolView(VEcuVariant iEcuVariant)
            : this(iEcuVariant, true)
        { }

        /// <summary>
        /// Tests the runtime type in the order ECU variant, base variant, ECU shared data,
        /// protocol, functional group, and calls the constructor for the first match; a layer of
        /// any other type gives null, so callers must check the result.
        /// </summary>
        public static IdrefDiagLayerDataPoolView Create(VDiagLayer layer)
        {
            VEcuVariant ecuVariant = layer as VEcuVariant;
            if (ecuVariant != null)
            {
                return (new IdrefDiagLayerDataPoolView(ecuVariant));
            }

            VBaseVariant baseVariant = layer as VBaseVariant;
            if (baseVariant != null)
            {
                return (new IdrefDiagLayerDataPoolView(baseVariant));
            }

            VEcuSharedData ecuSharedData = layer as VEcuSharedData;
            if (ecuSharedData != null)
            {
                return (new IdrefDiagLayerDataPoolView(ecuSharedData));
            }

            VProtocol protocol = layer as VProtocol;
            if (protocol != null)
            {
                return (new IdrefDiagLayerDataPoolView(protocol));
            }

            VFunctionalGroup functionalGroup = layer as VFunctionalGroup;
            if (functionalGroup != null)
            {
                return (new IdrefDiagLayerDataPoolView(functionalGroup));
            }

            return (null);
        }


        /// <summary>
        /// ECU shared data reads no parent references here, so the view holds only the layer
        /// itself; ImportFromOwn adds nothing for this type, so the flag does not change the
        /// result.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VEcuSharedData iEcuSharedData , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagLayer>();

            Add(iEcuSharedData);

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }


        /// <summary>
        /// A protocol inherits only from ECU shared data: the protocol itself is added first, then
        /// each referenced ECU shared data view in reference order, then its own imports.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VProtocol iProtocol , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagLayer>();

            Add(iProtocol);

            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iProtocol.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VEcuSharedDataRef parentRefEcuSharedData = parentRef as VEcuSharedDataRef;
                    // Parent references of other kinds, and references whose target is not
                    // resolved, are skipped without error.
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
        /// A functional group takes protocol parents before ECU shared data parents, so on an ID
        /// clash the layer reached through a protocol is kept.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VFunctionalGroup iFunctionalGroup , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagLayer>();

            Add(iFunctionalGroup);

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

                // This second pass over the same references puts all protocols ahead of all ECU
                // shared data, however the references are listed.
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
        /// Example: with parent references [ESD1, P1, FG1], the base variant is added first, then
        /// P1's view, then FG1's view, then ESD1's view, and finally the linked imports.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VBaseVariant iBaseVariant , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagLayer>();

            Add(iBaseVariant);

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
        /// An ECU variant takes its base variant's full view, then that base variant's other ECU
        /// variants, then its own ECU shared data parents, then its imports.
        /// </summary>
        public IdrefDiagLayerDataPoolView(VEcuVariant iEcuVariant , bool iAddImportObjects )
        {
            mCollection = new Dictionary<string, VDiagLayer>();

            Add(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection parentRefCollection = iEcuVariant.ParentRefCollection();
                foreach (VParentRef parentRef in parentRefCollection)
                {
                    VBaseVariantRef parentRefBaseVariant = parentRef as VBaseVariantRef;
                    if ((parentRefBaseVariant != null) &&
                        (parentRefBaseVariant.HasBaseVariant()))
                    {
                        // The base variant's view is added before the sibling ECU variants of the
                        // same base variant. For the same ID, anything reached through the base
                        // variant therefore wins over a sibling.
                        InheritFromBaseVariant(parentRefBaseVariant.GetBaseVariant());
                        // The variant under construction is passed so it is not treated as its own
                        // sibling; since it was added first, Add would skip it anyway.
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
        /// Each InheritFrom helper builds a view of the parent with imports turned off and copies
        /// it in, so the parent's own ancestors come in through the nested constructor, but layers
        /// the parent merely links to do not.
        /// </summary>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            var view = new IdrefDiagLayerDataPoolView(iEcuSharedData, false);
            InheritDiagLayers(view);
        }
        
        
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            var view = new IdrefDiagLayerDataPoolView(iProtocol, false);
            InheritDiagLayers(view);
        }

        
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            var view = new IdrefDiagLayerDataPoolView(iFunctionalGroup, false);
            InheritDiagLayers(view);
        }

        
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            var view = new IdrefDiagLayerDataPoolView(iBaseVariant, false);
            InheritDiagLayers(view);
        }

        
        /// <summary>
        /// Scans every layer in every container under the base variant's root element and adds each
        /// ECU variant, other than the excluded one, that ViewHelper maps to this base variant.
        /// Only the sibling layers themselves are added, not their parents or links.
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
                        Add(ecuVariant);
                    }
                }
            }
        }

        
        /// <summary>
        /// Adds the ECU shared data layers the given layer links to and skips unresolved links;
        /// links on an ECU shared data layer itself are not followed. Because it runs last, these
        /// imports lose to any layer already added with the same ID.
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
                            this.Add(sharedData);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Copies the other view's layers in its enumeration order through Add, so entries already
        /// present here are kept.
        /// </summary>
        private void InheritDiagLayers(IdrefDiagLayerDataPoolView iDiagLayerDataPoolView)
        {
            foreach (KeyValuePair<string, VDiagLayer> item in iDiagLayerDataPoolView)
            {
                Add(item.Value);
            }
        }


        /// <summary>
        /// Keys by GetId. A layer with a null ID is dropped silently, and a layer whose ID is
        /// already present is ignored, so the first insertion wins. Example: adding A with ID "L1"
        /// and then B with ID "L1" leaves A stored and Count() at 1.
        /// </summary>
        public void Add(VDiagLayer iElementToAdd)
        {
            string key = iElementToAdd.GetId();
            if ((key != null) &&
                ! mCollection.ContainsKey(key))
            {
                mCollection.Add(key, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes whatever entry has the same ID, even if it holds a different layer object; a
        /// null or absent ID does nothing.
        /// </summary>
        public void Remove(VDiagLayer iElementToRemove)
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
        /// Returns null both for a null ID and for an ID not in the view, so a null result does not
        /// tell the two apart.
        /// </summary>
        public VDiagLayer Find(string iId)
        {
            if ((iId != null) &&
                mCollection.ContainsKey(iId))
            {
                return mCollection[iId];
            }

            return null;
        }


        /// <summary>
        /// Searches by value rather than by ID, which scans all entries; a null argument returns
        /// false.
        /// </summary>
        public bool Contains(VDiagLayer iDiagLayer)
        {
            if ((iDiagLayer != null) &&
                mCollection.ContainsValue(iDiagLayer))
            {
                return (true);
            }

            return (false);
        }


        /// <summary>
        /// Adding to the view while this enumerator is in use makes its next step throw, and the
        /// order follows the dictionary, not necessarily insertion.
        /// </summary>
        public IEnumerator<KeyValuePair<string, VDiagLayer>> GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }


        /// <summary>
        /// Each visitor override uses the same first-wins rule as Add, so a traversal cannot
        /// replace a layer already present.
        /// </summary>
        public override void VisitBaseVariant(VBaseVariant visited)
        {
            Add(visited);
        }

        public override void VisitProtocol(VProtocol visited)
        {
            Add(visited);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup visited)
        {
            Add(visited);
        }

        public override void VisitEcuVariant(VEcuVariant visited)
        {
            Add(visited);
        }

        public override void VisitEcuSharedData(VEcuSharedData visited)
        {
            Add(visited);
        }


        /// <summary>
        /// This non-generic form is required by IEnumerable and delegates to the generic
        /// enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
