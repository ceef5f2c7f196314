using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Repräsentiert die für einen Diagnoseebenen-Container gültigen Funktionsklassen, die in der Reihenfolge ihres Auftretens
	/// geordnet sind. In dieser Liste müssen alle Funktionsklassen aufgenommen werden, auf die ein IDREF-Attribut innerhalb eines
	/// Baums bezüglich der Aufrufhierarchie des Diagnoseebenen-Containers zeigen kann.
	/// </summary>
	[Serializable]
	public class IdrefFunctClassView
	{
		/// <summary>
		/// Keyed by element ID; the first element added under an ID wins, so the order of the
		/// inheritance steps decides which element a shared ID resolves to.
		/// </summary>
		private readonly Dictionary<string, VFunctClass> mCollection;

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen ECU-SHARED-DATA zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iEcuSharedData">Die ECU-SHARED-DATA, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefFunctClassView(VEcuSharedData iEcuSharedData)
			: this(iEcuSharedData, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// des gegebenen Protocols zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iProtocol">Das PROTOCOL, dessen hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefFunctClassView(VProtocol iProtocol)
			: this(iProtocol, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen Funktionalen Gruppe zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iFunctionalGroup">Die FUNCTIONAL-GROUP, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefFunctClassView(VFunctionalGroup iFunctionalGroup)
			: this(iFunctionalGroup, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen BASE-VARIANT zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iBaseVariant">Die BASE-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		public IdrefFunctClassView(VBaseVariant iBaseVariant)
			: this(iBaseVariant, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// einer der ECU-VARIANTs einer BASE-VARIANT zeigen kann.
		/// </summary>
		/// <remarks>Importierte Elemente werden in der Liste berücksichtigt.</remarks>
		/// <param name="iEcuVariant">Eine ECU-VARIANT.</param>
		public IdrefFunctClassView(VEcuVariant iEcuVariant)
			: this(iEcuVariant, true)
		{
		}

		/// <summary>
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen ECU-SHARED-DATA zeigen kann.
		/// </summary>
		/// <param name="iEcuSharedData">Die ECU-SHARED-DATA, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefFunctClassView(VEcuSharedData iEcuSharedData, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VFunctClass>();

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
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// des gegebenen Protocols zeigen kann.
		/// </summary>
		/// <param name="iProtocol">Das PROTOCOL, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefFunctClassView(VProtocol iProtocol, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VFunctClass>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iProtocol);

			// Own classes come first, then the ECU-SHARED-DATA parents, so an own class keeps its
			// ID over an inherited one.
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
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen Funktionalen Gruppe zeigen kann.
		/// </summary>
		/// <param name="iFunctionalGroup">Die FUNCTIONAL-GROUP, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefFunctClassView(VFunctionalGroup iFunctionalGroup, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VFunctClass>();

			//
			// inherit objects from parents
			//
			InheritFromOwn(iFunctionalGroup);

			// Protocol parents are handled in a loop before the shared-data loop, so a protocol's
			// class wins over a shared-data class with the same ID.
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
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// der gegebenen BASE-VARIANT zeigen kann.
		/// </summary>
		/// <param name="iBaseVariant">Die BASE-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefFunctClassView(VBaseVariant iBaseVariant, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VFunctClass>();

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
		/// Erzeugt ein <see cref="IdrefFunctClassView"/>-Objekt, das die FUNCT-CLASSs (nach Hierarchie sortiert) enthält, auf die ein per IDREF bezogenes Attribut innerhalb
		/// einer der ECU-Varianten einer BASE-VARIANT zeigen kann.
		/// </summary>
		/// <param name="iEcuVariant">Die ECU-VARIANT, deren hierarchisch übergeordnete Diagnoselayer ebenfalls berücksichtigt werden sollen.</param>
		/// <param name="iAddImportObjects">Legt fest, ob importierte Elemente in der Liste berücksichtigt werden.</param>
		public IdrefFunctClassView(VEcuVariant iEcuVariant, Boolean iAddImportObjects)
		{
			mCollection = new Dictionary<string, VFunctClass>();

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
						// The base variant's own hierarchy is added before sibling ECU-VARIANTs of
						// the same BASE-VARIANT. On an ID clash the base variant's class therefore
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
		/// further links. Only the linked layer's own elements are added, not its parents'.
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
		/// Adds only the layer's own FUNCT-CLASSs, without following any parent reference.
		/// </summary>
		private void InheritFromOwn(VDiagLayer iDiagLayer)
		{
			if(iDiagLayer.HasFunctClassCollection())
			{
				foreach (VFunctClass funcClass in iDiagLayer.FunctClassCollection())
				{
					Add(funcClass);
				}
			}
		}

		/// <summary>
		/// Builds a full view of the parent without its imports and copies it in. Imports of a
		/// parent are never inherited. A cycle in the parent refs would recurse without end.
		/// </summary>
		private void InheritFromProtocol(VProtocol iProtocol)
		{
			IdrefFunctClassView funcClassView = new IdrefFunctClassView(iProtocol, false);
			InheritFunctClasses(funcClassView);
		}
		private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
		{
			IdrefFunctClassView funcClassView = new IdrefFunctClassView(iEcuSharedData, false);
			InheritFunctClasses(funcClassView);
		}
		private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
		{
			IdrefFunctClassView funcClassView = new IdrefFunctClassView(iFunctionalGroup, false);
			InheritFunctClasses(funcClassView);
		}
		private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
		{
			IdrefFunctClassView funcClassView = new IdrefFunctClassView(iBaseVariant, false);
			InheritFunctClasses(funcClassView);
		}
		/// <summary>
		/// Scans every layer container under the root element and takes each ECU-VARIANT whose base
		/// variant is the given one, except the one being built. Only their own classes are taken,
		/// not their parents'.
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
		/// Goes through Add, so IDs already present are kept and the incoming elements with those
		/// IDs are dropped.
		/// </summary>
		private void InheritFunctClasses(IdrefFunctClassView iFunctClassView)
		{
			foreach (KeyValuePair<string, VFunctClass> item in iFunctClassView)
			{
				Add(item.Value);
			}
		}

		/// <summary>
		/// Fügt ein Element in die Liste der für die Diagnoseebene gültigen Funktionsklassen ein.
		/// </summary>
		/// <param name="iElementToAdd">Das Element, das in die Liste aufgenommen werden soll.</param>
		public void Add(VFunctClass iElementToAdd)
		{
			String key = iElementToAdd.GetId();

			// An element with a null ID is silently ignored. A duplicate ID is ignored as well,
			// and no exception is thrown.
			if (key != null && !mCollection.ContainsKey(key))
			{
				mCollection.Add(key, iElementToAdd);
			}
		}

		/// <summary>
		/// Entfernt ein Element aus der Liste der für die Diagnoseebene gültigen Funktionsklassen.
		/// </summary>
		/// <param name="iElementToRemove">Das Element, das aus der Liste entfernt werden soll.</param>
		public void Remove(VFunctClass iElementToRemove)
		{
			String key = iElementToRemove.GetId();

			// A null ID is ignored. Removal goes by ID, so it drops whatever element is stored
			// under that ID, even a different object.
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
		/// Entfernt alle Elemente aus der Liste der für die Diagnoseebene gültigen Funktionsklassen.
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
		public VFunctClass Find(String iId)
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
		public IEnumerator<KeyValuePair<String, VFunctClass>> GetEnumerator()
		{
			// Dictionary enumeration order is not part of its contract, so the hierarchy order the
			// class summary describes is not guaranteed. Changing the collection while enumerating
			// throws.
			return mCollection.GetEnumerator();
		}
	}
}
