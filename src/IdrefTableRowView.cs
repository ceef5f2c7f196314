using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    /// <summary>
    /// Represents a flat structure containing all TABLE-ROWs visible on the path of inheritance.
    /// </summary>
    [Serializable]
    public class IdrefTableRowView
    {
        #region Fields

        /// <summary>
        /// Keyed by the element's id. Because Add keeps the first entry for an id, the order in
        /// which a constructor collects sources decides which row wins when ids clash.
        /// </summary>
        private readonly Dictionary<String, VTableRow> mCollection;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iEcuSharedData"/>.
        /// This includes own and visible imported tables.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableRowView(VEcuSharedData iEcuSharedData) :
            this(iEcuSharedData, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iProtocol"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iProtocol">The <see cref="VProtocol"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableRowView(VProtocol iProtocol) :
            this(iProtocol, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iFunctionalGroup"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableRowView(VFunctionalGroup iFunctionalGroup) :
            this(iFunctionalGroup, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iBaseVariant"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableRowView(VBaseVariant iBaseVariant) :
            this(iBaseVariant, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iEcuVariant"/>.
        /// This includes own and inherited tables.
        /// </summary>
        /// <param name="iEcuVariant">The <see cref="VEcuVariant"/> object to use as starting point for table inheritance determination.</param>
        public IdrefTableRowView(VEcuVariant iEcuVariant) :
            this(iEcuVariant, true)
        {
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iEcuSharedData"/>.
        /// This includes own tables and (if <paramref name="iAddImportObjects"/> is true) visible imported tables.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableRowView(VEcuSharedData iEcuSharedData, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTableRow>();
            // Own rows are collected first, so they take precedence over imported rows with the
            // same id.
            InheritFromOwn(iEcuSharedData);

            if (iAddImportObjects)
            {
                ImportFromOwn(iEcuSharedData);
            }
        }

        /// <summary>
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iProtocol"/>.
        /// This includes own and inherited tables. The inherited tables depend on <paramref name="iAddImportObjects"/>.
        /// </summary>
        /// <param name="iProtocol">The <see cref="VProtocol"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableRowView(VProtocol iProtocol, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTableRow>();
            InheritFromOwn(iProtocol);

            // A protocol only inherits from ECU-SHARED-DATA parents. Parent refs of any other
            // kind, and refs whose target cannot be resolved, are skipped.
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
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iFunctionalGroup"/>.
        /// This includes own and inherited tables. The inherited tables depend on <paramref name="iAddImportObjects"/>.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> object to use as starting point for table inheritance determination.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableRowView(VFunctionalGroup iFunctionalGroup, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTableRow>();
            InheritFromOwn(iFunctionalGroup);

            if (iFunctionalGroup.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iFunctionalGroup.ParentRefCollection();

                // Protocol parents are handled in a separate pass before any shared-data parent.
                // This gives protocol rows priority over shared-data rows whatever order the refs
                // are listed in.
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
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iBaseVariant"/>.
        /// This includes own and tables of the given base variant only.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> object to use as starting point for inheritence of tables.</param>
        /// <param name="iAddImportObjects">defines, if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableRowView(VBaseVariant iBaseVariant, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTableRow>();
            InheritFromOwn(iBaseVariant);

            if (iBaseVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iBaseVariant.ParentRefCollection();

                // One pass handles protocol and functional-group refs in list order. Between these
                // two kinds, the earlier ref wins on a clash; shared data is collected afterwards
                // in its own pass.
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
        /// initializes a new instance of <see cref="IdrefTableRowView"/> for the given <paramref name="iEcuVariant"/>.
        /// This includes own and tables of the base variant the ECU variant depends on plus (if <paramref name="iAddImportObjects"/> is true) visible imported tables.
        /// </summary>
        /// <param name="iEcuVariant">The <see cref="VEcuVariant"/> object to use as starting point for table inheritence determination.</param>
        /// <param name="iAddImportObjects">Defines if visible imported tables shall be part of the table list or not.</param>
        public IdrefTableRowView(VEcuVariant iEcuVariant, Boolean iAddImportObjects)
        {
            mCollection = new Dictionary<String, VTableRow>();
            InheritFromOwn(iEcuVariant);

            if (iEcuVariant.HasParentRefCollection())
            {
                VParentRefCollection lParentRefCollection = iEcuVariant.ParentRefCollection();

                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VBaseVariantRef lBaseVariantRef = lParentRef as VBaseVariantRef;

                    if ((lBaseVariantRef != null) && (lBaseVariantRef.HasBaseVariant()))
                    {
                        // Runs after this variant's own rows. So the base variant only adds ids
                        // that are not yet present.
                        InheritFromBaseVariant(lBaseVariantRef.GetBaseVariant());
                        // Rows of the sibling ECU variants under the same base variant go in
                        // after the base variant's own view. On an id clash rows from the base
                        // variant and from everything the base variant inherits therefore shadow
                        // them.
                        InheritFromOtherEcuVariants(lBaseVariantRef.GetBaseVariant(), iEcuVariant);
                    }
                }

                // Shared-data parents come last among the parents, so they only fill ids that the
                // own rows, siblings and base variant left unset.
                foreach (VParentRef lParentRef in lParentRefCollection)
                {
                    VEcuSharedDataRef lEcuSharedDataRef = lParentRef as VEcuSharedDataRef;

                    if ((lEcuSharedDataRef != null) && (lEcuSharedDataRef.HasEcuSharedData()))
                    {
                        InheritFromEcuSharedData(lEcuSharedDataRef.GetEcuSharedData());
                    }
                }
            }

            // Imported shared data is added after everything inherited, so it has the lowest
            // priority.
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
                            // Only the linked layer's own rows are added; that layer's parents and
                            // links are not followed.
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
                    // Only entries that report IsTableRow are collected. Other kinds of row
                    // wrapper in the table are ignored.
                    foreach (IRowWrapper lRowWrapper in lVTable.RowWrapperCollection())
                    {
                        if (lRowWrapper.IsTableRow())
                        {
                            Add(lRowWrapper.GetAsTableRow());
                        }
                    }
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
            // The nested view is built with iAddImportObjects false. So the parent's own and
            // inherited rows come in, but the shared data the parent imports through links does
            // not.
            IdrefTableRowView lView = new IdrefTableRowView(iProtocol, false);
            InheritTableRows(lView);
        }

        /// <summary>
        /// Adds the tables of the given ECU-SHARED_DATA.
        /// </summary>
        /// <param name="iEcuSharedData">The <see cref="VEcuSharedData"/> to use for table determination.</param>
        private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            // Built without imports. For shared data this only skips the check in ImportFromOwn,
            // because that method never imports into ECU-SHARED-DATA.
            IdrefTableRowView lView = new IdrefTableRowView(iEcuSharedData, false);
            InheritTableRows(lView);
        }

        /// <summary>
        /// Adds the tables of the given functional group.
        /// </summary>
        /// <param name="iFunctionalGroup">The <see cref="VFunctionalGroup"/> to use for table determination.</param>
        private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            IdrefTableRowView lView = new IdrefTableRowView(iFunctionalGroup, false);
            InheritTableRows(lView);
        }

        /// <summary>
        /// Adds the tables of the given base variant.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> to use for table determination.</param>
        private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
        {
            IdrefTableRowView lView = new IdrefTableRowView(iBaseVariant, false);
            InheritTableRows(lView);
        }

        /// <summary>
        /// Adds the tables of other ECU-VARIANTS of the given <paramref name="iBaseVariant"/>. Those tables are non-visible and
        /// only added to represent all visible inherited tables.
        /// </summary>
        /// <param name="iBaseVariant">The <see cref="VBaseVariant"/> to use for tabel determination.</param>
        /// <param name="iExceptEcuVariant">An ECU-VARIANT, which shall not be used for table determination.</param>
        private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
        {
            // Walks every diag layer in every container of the root element, so the cost grows
            // with the whole model, not just this branch. Each match is found through
            // ViewHelper.GetBaseVariantForEcuVariant.
            foreach (VDiagLayerContainer lVDiagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
            {
                foreach (VDiagLayer lVDiagLayer in lVDiagLayerContainer.DiagLayerCollection())
                {
                    VEcuVariant lVEcuVariant = lVDiagLayer as VEcuVariant;

                    // all but iExceptEcuVariant:
                    if ((lVEcuVariant != null) && (lVEcuVariant != iExceptEcuVariant) && (ViewHelper.GetBaseVariantForEcuVariant(lVEcuVariant) == iBaseVariant))
                    {
                        // Only the sibling's own rows are taken here: its parents and its imported
                        // shared data are not followed.
                        InheritFromOwn(lVEcuVariant);
                    }
                }
            }
        }

        /// <summary>
        /// Adds rows of the given <see cref="IdrefTableRowView"/> to the row list of this object.
        /// </summary>
        /// <param name="iTableRowView">The <see cref="IdrefTableRowView"/> to add rows from.</param>
        private void InheritTableRows(IdrefTableRowView iTableRowView)
        {
            // Goes through Add again, so rows already collected by this view keep priority over
            // rows of the parent view.
            foreach (KeyValuePair<String, VTableRow> lKeyValue in iTableRowView)
            {
                Add(lKeyValue.Value);
            }
        }

        #endregion InheritanceMethods

        #region PublicMethods

        /// <summary>
        /// Adds the given TABLE-ROW element to the collection.
        /// </summary>
        /// <param name="iElementToAdd">The <see cref="VTableRow"/> object to add.</param>
        public void Add(VTableRow iElementToAdd)
        {
            String lKey = iElementToAdd.GetId();

            // First one wins: a row whose id is already present is silently skipped, so earlier
            // sources shadow later ones. A row with a null id is never stored and cannot be found
            // later.
            if ((lKey != null) && (!mCollection.ContainsKey(lKey)))
            {
                mCollection.Add(lKey, iElementToAdd);
            }
        }

        /// <summary>
        /// Removes the given TABLE-ROW element from the collection.
        /// </summary>
        /// <param name="iElementToRemove">The <see cref="VTableRow"/> object to remove.</param>
        public void Remove(VTableRow iElementToRemove)
        {
            // Removing by id drops whichever row is stored under that id, which may be a different
            // object with the same id. A null id or an unknown id does nothing.
            String lKey = iElementToRemove.GetId();

            if (lKey != null)
            {
                mCollection.Remove(lKey);
            }
        }

        /// <summary>
        /// Returns the number of TABLE-ROW elements in the collection.
        /// </summary>
        /// <returns>The number of collected TABLE-ROW elements</returns>
        public int Count()
        {
            return mCollection.Count;
        }

        /// <summary>
        /// Clears the TABLE-ROW collection
        /// </summary>
        public void Clear()
        {
            mCollection.Clear();
        }

        /// <summary>
        /// Returns the TABLE-ROW element with the given id or null if the element can not be found.
        /// </summary>
        /// <param name="iId">The id to find</param>
        /// <returns>The found <see cref="VTableRow"/>.</returns>
        public VTableRow Find(String iId)
        {
            // A null id returns null instead of throwing, which the Dictionary indexer would do.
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
        public IEnumerator<KeyValuePair<String, VTableRow>> GetEnumerator()
        {
            // A public GetEnumerator is enough for foreach to work, which InheritTableRows relies on.
            // The class does not implement IEnumerable, and Dictionary enumeration order is not
            // guaranteed.
            return mCollection.GetEnumerator();
        }

        #endregion EnumeratorMethod
    }
}
