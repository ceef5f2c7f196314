using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    /// <summary>
    /// Represents a flat structure containing all TABLEs visible on the path of inheritance.
    /// </summary>
    [Serializable]
    public class IdrefTableView
    {
        #region Fields

        /// <summary>
        /// Keyed by the table's id. Because Add keeps the first entry for an id, the order in which
        /// a constructor collects sources decides which table wins when ids clash.
        /// </summary>
        private readonly Dictionary<String, VTable> mCollection;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iEcuSharedData"/>.
        /// This includes own and visible imported tables.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableView(VEcuSharedData iEcuSharedData) :
            this(iEcuSharedData, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iProtocol"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iProtocol">The <see cref="VProtocol"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableView(VProtocol iProtocol) :
            this(iProtocol, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iFunctionalGroup"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableView(VFunctionalGroup iFunctionalGroup) :
            this(iFunctionalGroup, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iBaseVariant"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableView(VBaseVariant iBaseVariant) :
            this(iBaseVariant, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iEcuVariant"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iEcuVariant">The <see cref="VEcuVariant"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableView(VEcuVariant iEcuVariant) :
            this(iEcuVariant, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iEcuSharedData"/>.
        /// This includes own tables and (if <paramref name="iAddImportObjects"/> is true) visible imported tables.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableView(VEcuSharedData iEcuSharedData, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTable>();
            InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iProtocol"/>.
        /// This includes own and inherited tables. The inherited tables depend on <paramref name="iAddImportObjects"/>.
        /// </summary>
        /// <param name="iProtocol">The <see cref="VProtocol"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableView(VProtocol iProtocol, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTable>();
            InheritFromOwn(iProtocol);

            // A protocol only inherits from ECU-SHARED-DATA parents; other ref kinds and
            // unresolved refs are skipped.
            if (iProtocol.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iProtocol.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;

                    if ((lEcuSharedDataRef != null) && (lEcuSharedDataRef.HasEcuSharedData()))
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

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iFunctionalGroup"/>.
        /// This includes own and inherited tables. The inherited tables depend on <paramref name="iAddImportObjects"/>.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableView(VFunctionalGroup iFunctionalGroup, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTable>();
            InheritFromOwn(iFunctionalGroup);

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iFunctionalGroup.ParentRefCollection();

                // Protocol parents get their own pass before shared-data parents, so protocol
                // tables win on a clash whatever the ref order is.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VProtocolRef lProtocolRef = lParentRef as VProtocolRef;

                    if ((lProtocolRef != null) && (lProtocolRef.HasProtocol()))
                    {
                        InheritFromProtocol(lProtocolRef.GetProtocol());
                    }
                }
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;

                    if ((lEcuSharedDataRef != null) && (lEcuSharedDataRef.HasEcuSharedData()))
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

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iBaseVariant"/>.
        /// This includes own and tables of the given base variant only.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> object to use as starting point for inheritence of tables.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableView(VBaseVariant iBaseVariant, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTable>();
            InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iBaseVariant.ParentRefCollection();

                // Protocol and functional-group refs share one pass, so the earlier ref in the
                // list wins between these two kinds.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VProtocolRef lProtocolRef = lParentRef as VProtocolRef;

                    if ((lProtocolRef != null) && (lProtocolRef.HasProtocol()))
                    {
                        InheritFromProtocol(lProtocolRef.GetProtocol());
                    }
                    VFunctionalGroupRef lFunctionalGroupRef = lParentRef as VFunctionalGroupRef;

                    if ((lFunctionalGroupRef != null) && (lFunctionalGroupRef.HasFunctionalGroup()))
                    {
                        InheritFromFunctionalGroup(lFunctionalGroupRef.GetFunctionalGroup());
                    }
                }

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;

                    if ((lEcuSharedDataRef != null) && (lEcuSharedDataRef.HasEcuSharedData()))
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
        /// initializes a new instance of <see cref="IdrefTableView"/> for the given <paramref name="iEcuVariant"/>.
        /// This includes own and tables of the base variant the ECU variant depends on plus (if <paramref name="iAddImportObjects"/> is true) visible imported tables.
        /// </summary>
        /// <param name="iEcuVariant">The <see cref="VEcuVariant"/> object to use as starting point for table inheritence determination.</param>
        /// <param name="iAddImportObjects">Defines if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableView(VEcuVariant iEcuVariant, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTable>();
            InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iEcuVariant.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VBaseVariantRef lBaseVariantRef = lParentRef as VBaseVariantRef;

                    if ((lBaseVariantRef != null) && (lBaseVariantRef.HasBaseVariant()))
                    {
                        // Runs after own tables, so the base variant only adds ids that are not
                        // yet present.
                        InheritFromBaseVariant(lBaseVariantRef.GetBaseVariant());
                        // Tables of the sibling ECU variants under the same base variant go in
                        // after the base variant's view, so on an id clash the base variant's
                        // tables shadow them.
                        InheritFromOtherEcuVariants(lBaseVariantRef.GetBaseVariant(), iEcuVariant);
                    }
                }

                // Shared-data parents come last among the parents and only fill ids that are still
                // free.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;

                    if ((lEcuSharedDataRef != null) && (lEcuSharedDataRef.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            // Imports are added last and have the lowest priority.
            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuVariant);
            }
        }

        #endregion Constructors

        #region OwnMethods

        /// <summary>
        /// Adds the visible imported tables to the collection.
        /// </summary>
        /// <param name="iDiagLayer">The <see cref="VDiagLayer"/> object to use for determination of imported tables.</param>
        private void ImportFromOwn(VDiagLayer iDiagLayer)
        {
            // not allowed to import into an ECU-SHARED-DATA
            if (!(iDiagLayer is VEcuSharedData))
            {
                if (iDiagLayer.HasEcuSharedDataLinkCollection())
                {
                    foreach (VEcuSharedDataLink lEcuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection())
                    {
                        if (lEcuSharedDataLink.HasEcuSharedData())
                        {
                            VEcuSharedData lEcuSharedData = lEcuSharedDataLink.GetEcuSharedData();
                            // Only the linked layer's own tables are added; its parents and links
                            // are not followed.
                            InheritFromOwn(lEcuSharedData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the own tables to the list.
        /// </summary>
        /// <param name="iDiagLayer">The <see cref="VDiagLayer"/> object to use for own table determination.</param>
        private void InheritFromOwn(VDiagLayer iDiagLayer)
        {
            if (iDiagLayer.HasDiagDataDictionarySpec())
            {
                VTableCollection lVTableCollection = iDiagLayer.GetDiagDataDictionarySpec().TableCollection();

                foreach (VTable lVTable in lVTableCollection)
                {
                    Add(lVTable);
                }
            }
        }

        #endregion OwnMethods

        #region InheritanceMethods

        /// <summary>
        /// Adds the tables of the given protocol.
        /// </summary>
        /// <param name="iProtocol">The <see cref="VProtocol"/> to use for table determination.</param>
        private void InheritFromProtocol(VProtocol iProtocol)
        {
            // Built with iAddImportObjects false, so tables that the parent imports through
            // shared-data links are not inherited.
            IdrefTableView lView = new IdrefTableView(iProtocol, false);
            InheritTables(lView);
        }

        /// <summary>
        /// Adds the tables of the given ECU-SHARED_DATA.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> to use for table determination.</param>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            IdrefTableView lView = new IdrefTableView(iEcuSharedData, false);
            InheritTables(lView);
        }

        /// <summary>
        /// Adds the tables of the given functional group.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> to use for table determination.</param>
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefTableView lView = new IdrefTableView(iFunctionalGroup, false);
            InheritTables(lView);
        }

        /// <summary>
        /// Adds the tables of the given base variant.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> to use for table determination.</param>
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefTableView lView = new IdrefTableView(iBaseVariant, false);
            InheritTables(lView);
        }

        /// <summary>
        /// Adds the tables of other ECU-VARIANTS of the given <paramref name="iBaseVariant"/>. Those tables are non-visible and
        /// only added to represent all visible inherited tables.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> to use for tabel determination.</param>
        /// <param name="iExceptEcuVariant">An ECU-VARIANT, which shall not be used for table determination.</param>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            // Scans every diag layer of every container under the root element, so the cost grows
            // with the whole model.
            foreach (VDiagLayerContainer lVDiagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer lVDiagLayer in lVDiagLayerContainer.DiagLayerCollection())
                {
                    VEcuVariant lVEcuVariant = lVDiagLayer as VEcuVariant;

                    // all but iExceptEcuVariant:
                    if ((lVEcuVariant != null) && (lVEcuVariant != iExceptEcuVariant) && (ViewHelper.GetBaseVariantForEcuVariant(lVEcuVariant) == iBaseVariant))
                    {
                        // Only the sibling's own tables are taken; its parents and links are not
                        // followed.
                        InheritFromOwn(lVEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Adds tables of the given <see cref="IdrefTableView"/> to the table list of this object.
        /// </summary>
        /// <param name="iTableView">The <see cref="IdrefTableView"/> to add tables from.</param>
        private void InheritTables(IdrefTableView iTableView)
        {
            // Goes through Add again, so tables already collected keep priority over the parent
            // view's tables.
            foreach (KeyValuePair<String, VTable> lKeyValue in iTableView)
            {
                Add(lKeyValue.Value);
            }
        }

        #endregion InheritanceMethods

        #region PublicMethods

        /// <summary>
        /// Adds the given TABLE element to the collection.
        /// </summary>
        /// <param name="iElementToAdd">The <see cref="VTable"/> object to add.</param>
        public void Add(VTable iElementToAdd)
        {
            String lKey = iElementToAdd.GetId();

            // First one wins: a table whose id is already present is silently skipped, so earlier
            // sources shadow later ones. A table with a null id is never stored.
            if ((lKey != null) && (!mCollection.ContainsKey(lKey)))
            {
                mCollection.Add(lKey, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes the given TABLE element from the collection.
        /// </summary>
        /// <param name="iElementToRemove">The <see cref="VTable"/> object to remove.</param>
        public void Remove(VTable iElementToRemove)
        {
            // Removes whatever table is stored under that id, even a different object with the
            // same id. A null id or an unknown id is a no-op.
            String lKey = iElementToRemove.GetId();

            if (lKey != null)
            {
                mCollection.Remove(lKey);
            }
        }

        /// <summary>
        /// Returns the number of TABLE elements in the collection.
        /// </summary>
        /// <returns>The number of collected TABLE elements</returns>
        public int Count()
        {
            return mCollection.Count;
        }

        /// <summary>
        /// Clears the TABLE collection
        /// </summary>
        public void Clear()
        {
            mCollection.Clear();
        }

        /// <summary>
        /// Returns the TABLE element with the given id or null if the element can not be found.
        /// </summary>
        /// <param name="iId">The id to find</param>
        /// <returns>The found <see cref="VTable"/>.</returns>
        public VTable Find(String iId)
        {
            // A null id returns null instead of letting the Dictionary throw.
            if ((iId != null) && (mCollection.ContainsKey(iId)))
            {
                return mCollection[iId];
            }

            return null;
        }

        #endregion PublicMethods

        #region EnumeratorMethod

        /// <summary>
        /// Returns an enumerator that can iterate through the collection
        /// </summary>
        /// <returns>An enumerator for the collection</returns>
        public IEnumerator<KeyValuePair<String, VTable>> GetEnumerator()
        {
            // A public GetEnumerator is enough for foreach, which InheritTables uses. Enumeration
            // order is not guaranteed.
            return mCollection.GetEnumerator();
        }

        #endregion EnumeratorMethod
    }
}
