using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Repräsentiert die für einen Diagnoseebenen-Container gültigen NEG-RESPONSEs, die in der Reihenfolge ihres Auftretens
	/// geordnet sind. In dieser Liste müssen alle NEG-RESPONSEs aufgenommen werden, auf die per IDREF-Verbindung von innerhalb
	/// eines Baums bezüglich der Aufrufhierarchie des Diagnoseebenen-Containers gezeigt werden kann.
	/// </summary>
	[Serializable]
	public class IdrefNegResponseView
	{
		/// <summary>
		/// Keyed by element ID; the first element added under an ID wins, so the order of the
		/// inheritance steps decides which element a shared ID resolves to.
		/// </summary>
		private readonly Dictionary<string, VNegResponse> mCollection;

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen ECU-SHARED-DATA zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iEcuSharedData">Die ECU-SHARED-DATA, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefNegResponseView(VEcuSharedData iEcuSharedData)
			: this(iEcuSharedData, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// des gegebenen Protocols zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iProtocol">Das PROTOCOL, dessen hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefNegResponseView(VProtocol iProtocol)
			: this(iProtocol, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen Funktionalen Gruppe zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iFunctionalGroup">Die FUNCTIONAL-GROUP, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefNegResponseView(VFunctionalGroup iFunctionalGroup)
			: this(iFunctionalGroup, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen BASE-VARIANT zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iBaseVariant">Die BASE-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefNegResponseView(VBaseVariant iBaseVariant)
			: this(iBaseVariant, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// einer der ECU-VARIANTs einer BASE-VARIANT zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iEcuVariant">Eine ECU-VARIANT.</param>
		public IdrefNegResponseView(VEcuVariant iEcuVariant)
			: this(iEcuVariant, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen ECU-SHARED-DATA zeigen kann.
		/// </summary>
		/// <param name="iEcuSharedData">Die ECU-SHARED-DATA, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefNegResponseView(VEcuSharedData iEcuSharedData, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VNegResponse>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iEcuSharedData);

			// 
			// add imported objects
			//
			if (iAddImportObjects)
			{ ImportFromOwn(iEcuSharedData); }
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// des gegebenen Protocols zeigen kann.
		/// </summary>
		/// <param name="iProtocol">Das PROTOCOL, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefNegResponseView(VProtocol iProtocol, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VNegResponse>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iProtocol);

			// Own responses come first, then the ECU-SHARED-DATA parents, so an own response keeps
			// its ID over an inherited one.
			if (iProtocol.HasParentRefCollection())
			{
				VParentRefCollection parentRefCollection = iProtocol.ParentRefCollection();

				// in special cases, parent refs of a type that is forbidden in the standard may occur, and so we are forced to test this
				foreach (VParentRef parentRef in parentRefCollection)
				{
					VEcuSharedDataRef refEcu = parentRef as VEcuSharedDataRef;

					if ((refEcu != null) && refEcu.HasEcuSharedData())
					{
						InheritFromEcuSharedData(refEcu.GetEcuSharedData());
					}
				}
			}

			// 
			// add imported objects
			//
			if (iAddImportObjects)
			{ ImportFromOwn(iProtocol); }
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen Funktionalen Gruppe zeigen kann.
		/// </summary>
		/// <param name="iFunctionalGroup">Die FUNCTIONAL-GROUP, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefNegResponseView(VFunctionalGroup iFunctionalGroup, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VNegResponse>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iFunctionalGroup);

			// Protocol parents are handled in a loop before the shared-data loop, so a protocol's
			// response wins over a shared-data response with the same ID.
			if (iFunctionalGroup.HasParentRefCollection())
			{
				VParentRefCollection parentRefCollection = iFunctionalGroup.ParentRefCollection();

				foreach (VParentRef parentRef in parentRefCollection)
				{
					VProtocolRef refProt = parentRef as VProtocolRef;

					if ((refProt != null) && refProt.HasProtocol())
					{
						InheritFromProtocol(refProt.GetProtocol());
					}
				}

				foreach (VParentRef parentRef in parentRefCollection)
				{
					VEcuSharedDataRef refEcu = parentRef as VEcuSharedDataRef;

					if ((refEcu != null) && refEcu.HasEcuSharedData())
					{
						InheritFromEcuSharedData(refEcu.GetEcuSharedData());
					}
				}
			}

			// 
			// add imported objects
			//
			if (iAddImportObjects)
			{ ImportFromOwn(iFunctionalGroup); }
		}
   
		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen BASE-VARIANT zeigen kann.
		/// </summary>
		/// <param name="iBaseVariant">Die BASE-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefNegResponseView(VBaseVariant iBaseVariant, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VNegResponse>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iBaseVariant);

			// Protocol and functional-group parents share one loop and keep the order of the
			// parent refs; shared-data parents follow in a second pass and only fill IDs still
			// free.
			if(iBaseVariant.HasParentRefCollection())
			{
				VParentRefCollection parentRefCollection = iBaseVariant.ParentRefCollection();

				foreach (VParentRef parentRef in parentRefCollection)
				{
					VProtocolRef refProt = parentRef as VProtocolRef;

					if ((refProt!=null) && refProt.HasProtocol())
					{
						InheritFromProtocol(refProt.GetProtocol());
					}

					VFunctionalGroupRef refFunctGrp = parentRef as VFunctionalGroupRef;

					if ((refFunctGrp != null) && refFunctGrp.HasFunctionalGroup())
					{
						InheritFromFunctionalGroup(refFunctGrp.GetFunctionalGroup());
					}
				}

				foreach (VParentRef parentRef in parentRefCollection)
				{
					VEcuSharedDataRef refEcu = parentRef as VEcuSharedDataRef;

					if ((refEcu != null) && refEcu.HasEcuSharedData())
					{
						InheritFromEcuSharedData(refEcu.GetEcuSharedData());
					}
				}
			}

			// 
			// add imported objects
			//
			if (iAddImportObjects)
			{ ImportFromOwn(iBaseVariant); }
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefNegResponseView"/>-Objekt, das die NEG-RESPONSEs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// einer der ECU-Varianten einer BASE-VARIANT zeigen kann.
		/// </summary>
		/// <param name="iEcuVariant">Die ECU-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefNegResponseView(VEcuVariant iEcuVariant, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VNegResponse>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iEcuVariant);

			if (iEcuVariant.HasParentRefCollection())
			{
				VParentRefCollection parentRefCollection = iEcuVariant.ParentRefCollection();

				foreach (VParentRef parentRef in parentRefCollection)
				{
					VBaseVariantRef refBaseVariant = parentRef as VBaseVariantRef;

					if ((refBaseVariant != null) && refBaseVariant.HasBaseVariant())
					{
						// The base variant's hierarchy is added before sibling ECU-VARIANTs of the
						// same BASE-VARIANT. On an ID clash the base variant's response therefore
						// wins over a sibling's.
						InheritFromBaseVariant(refBaseVariant.GetBaseVariant());

						InheritFromOtherEcuVariants(refBaseVariant.GetBaseVariant(), iEcuVariant);
					}
				}
            
				foreach (VParentRef parentRef in parentRefCollection)
				{
					VEcuSharedDataRef refEcu = parentRef as VEcuSharedDataRef;

					if ((refEcu != null) && refEcu.HasEcuSharedData())
					{
						InheritFromEcuSharedData(refEcu.GetEcuSharedData());
					}
				}
			}

			// 
			// add imported objects
			//
			if (iAddImportObjects)
			{ ImportFromOwn(iEcuVariant); }
     }

		/// <summary>
		/// ECU-SHARED-DATA layers are skipped, so an imported shared-data layer never pulls in
		/// further links. Only the linked layer's own responses are added, not its parents'.
		/// </summary>
		private void ImportFromOwn(VDiagLayer iDiagLayer)
		{
			if (!(iDiagLayer is VEcuSharedData) && iDiagLayer.HasEcuSharedDataLinkCollection())
			{
				foreach (VEcuSharedDataLink ecuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection())
				{
					if (ecuSharedDataLink.HasEcuSharedData())
					{
						VEcuSharedData ecuSharedData = ecuSharedDataLink.GetEcuSharedData();
						InheritFromOwn(ecuSharedData);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the function-class view, this has no Has-check before ResponseCollection(). The
		/// collection must be non-null for every layer passed here. Only NEG-RESPONSEs are taken;
		/// other response kinds are skipped.
		/// </summary>
		private void InheritFromOwn(VDiagLayer iDiagLayer)
		{
			foreach (VResponse response in iDiagLayer.ResponseCollection())
			{
				if (response is VNegResponse)
				{ Add(response as VNegResponse); }
			}
		}

		/// <summary>
		/// Builds a full view of the parent without its imports and copies it in. Imports of a
		/// parent are never inherited. A cycle in the parent refs would recurse without end.
		/// </summary>
		private void InheritFromProtocol(VProtocol iProtocol)
		{
			IdrefNegResponseView negRespView = new IdrefNegResponseView(iProtocol, false);
			InheritNegResponses(negRespView);
		}
		private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
		{
			IdrefNegResponseView negRespView = new IdrefNegResponseView(iEcuSharedData, false);
			InheritNegResponses(negRespView);
		}
		private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
		{
			IdrefNegResponseView negRespView = new IdrefNegResponseView(iFunctionalGroup, false);
			InheritNegResponses(negRespView);
		}
		private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
		{
			IdrefNegResponseView negRespView = new IdrefNegResponseView(iBaseVariant, false);
			InheritNegResponses(negRespView);
		}
		/// <summary>
		/// Scans every layer container under the root element and takes each ECU-VARIANT whose base
		/// variant is the given one, except the one being built. Only their own responses are
		/// taken.
		/// </summary>
		private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
		{
			foreach(VDiagLayerContainer diagLayerCont in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
			{
				foreach(VDiagLayer diagLayer in diagLayerCont.DiagLayerCollection())
				{
					VEcuVariant ecuVariant = diagLayer as VEcuVariant;

					if((ecuVariant != null) &&
						(ecuVariant != iExceptEcuVariant) &&
						(ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant))
					{ InheritFromOwn(ecuVariant); }
				}
			}
		}
		/// <summary>
		/// Goes through Add, so IDs already present are kept and the incoming responses with those
		/// IDs are dropped.
		/// </summary>
		private void InheritNegResponses(IdrefNegResponseView iNegResponseView)
		{
			foreach (KeyValuePair<string, VNegResponse> item in iNegResponseView)
			{
				Add(item.Value);
			}
		}

		/// <summary>
		/// Fügt ein Element in die Liste der für die Diagnoseebene gültigen NEG-RESPONSEs ein.
		/// </summary>
		/// <param name="iElementToAdd">Das Element, das in die Liste aufgenommen werden soll.</param>
		public void Add(VNegResponse iElementToAdd)
		{
			String key = iElementToAdd.GetId();

			// A response with a null ID is silently ignored. A duplicate ID is ignored as well,
			// and no exception is thrown.
			if (key != null && !mCollection.ContainsKey(key))
			{
				mCollection.Add(key, iElementToAdd);
			}
		}

		/// <summary>
		/// Entfernt ein Element aus der Liste der für die Diagnoseebene gültigen NEG-RESPONSEs.
		/// </summary>
		/// <param name="iElementToRemove">Das Element, das aus der Liste entfernt werden soll.</param>
		public void Remove(VNegResponse iElementToRemove)
		{
			String key = iElementToRemove.GetId();

			// A null ID is ignored. Removal goes by ID, so it drops whatever response is stored
			// under that ID.
			if (key != null)
			{
				mCollection.Remove(key);
			}
		}

		/// <summary>
		/// Gibt die Anzahl der aktuell in der Liste enthaltenen Elemente aus.
		/// </summary>
		/// <returns>Die Anzahl der Elemente in der Liste.</returns>
		public Int32 Count()
		{
			return mCollection.Count;
		}

		/// <summary>
		/// Entfernt alle Elemente aus der Liste der für die Diagnoseebene gültigen NEG-RESPONSEs.
		/// </summary>
		public void Clear()
		{
			mCollection.Clear();
		}

		/// <summary>
		/// Sucht ein Element anhand seiner Objekt-ID.
		/// </summary>
		/// <param name="iId">Die Objekt-ID des zu suchenden Elements.</param>
		/// <returns>Das gesuchte Element oder <c>null</c>, wenn das Element nicht in der Liste enthalten ist.</returns>
		public VNegResponse Find(String iId)
		{
			// A null ID returns null instead of throwing, as the dictionary indexer would.
			if (iId != null && mCollection.ContainsKey(iId))
			{
				return mCollection[iId];
			}
			return null;
		}

		/// <summary>
		/// Ermöglicht ein Durchlaufen der Liste.
		/// </summary>
		/// <returns>Der Enumerator der zugrundeliegenden Datenstruktur.</returns>
		public IEnumerator<KeyValuePair<String, VNegResponse>> GetEnumerator()
		{
			// Dictionary enumeration order is not part of its contract, so the hierarchy order is
			// not guaranteed. Changing the collection while enumerating throws.
			return mCollection.GetEnumerator();
		}
	}
}
