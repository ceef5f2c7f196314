using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Table of basic structures by ID, meaning only structures and environment data, as seen from
	/// one layer. Precedence works as for physical dimensions: the first entry for an ID wins.
	/// </summary>
	[Serializable()]
	public class IdrefBasicStructureView : VDopBaseVisitor
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuSharedData">The ECU shared data that defines the context.</param>
		public IdrefBasicStructureView( VEcuSharedData iEcuSharedData ) : this( iEcuSharedData, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iProtocol">The protocol that defines the context.</param>
		public IdrefBasicStructureView( VProtocol iProtocol ) : this( iProtocol, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iFunctionalGroup">The functional group that defines the context.</param>
		public IdrefBasicStructureView( VFunctionalGroup iFunctionalGroup ) : this( iFunctionalGroup, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iBaseVariant">The base variant that defines the context.</param>
		public IdrefBasicStructureView( VBaseVariant iBaseVariant ) : this( iBaseVariant, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuVariant">The ECU variant that defines the context.</param>
		public IdrefBasicStructureView( VEcuVariant iEcuVariant ) : this( iEcuVariant, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuSharedData">The ECU shared data that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefBasicStructureView( VEcuSharedData iEcuSharedData, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VBasicStructure>();

			// Own entries go in first so they take precedence over later ones with the same ID.
			InheritFromOwn( iEcuSharedData );

			if ( iAddImportObjects )
			{
				ImportFromOwn( iEcuSharedData );
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iProtocol">The Protocol that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefBasicStructureView( VProtocol iProtocol, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VBasicStructure>();

			InheritFromOwn( iProtocol );

			// Parents are added after the own entries and before the imports, because Add keeps
			// the first entry per ID.
			if ( iProtocol.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iProtocol.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VEcuSharedDataRef ecuSharedDataRef = parentRef as VEcuSharedDataRef ;
					if ( ( ecuSharedDataRef != null ) && ecuSharedDataRef.HasEcuSharedData() )
					{
						InheritFromEcuSharedData( ecuSharedDataRef.GetEcuSharedData() );
					}
				}
			}

			if ( iAddImportObjects )
			{
				ImportFromOwn( iProtocol );
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iFunctionalGroup">The functional group that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefBasicStructureView( VFunctionalGroup iFunctionalGroup, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VBasicStructure>();

			InheritFromOwn( iFunctionalGroup );

			if ( iFunctionalGroup.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iFunctionalGroup.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VProtocolRef protRef = parentRef as VProtocolRef ;
					if ( ( protRef != null ) && protRef.HasProtocol() )
					{
						InheritFromProtocol( protRef.GetProtocol() );
					}
				}

				// A second pass, so every protocol parent outranks every shared data parent.
				foreach ( VParentRef parentRef in parentRefs )
				{
					VEcuSharedDataRef ecuSharedDataRef = parentRef as VEcuSharedDataRef ;
					if ( ( ecuSharedDataRef != null ) && ecuSharedDataRef.HasEcuSharedData() )
					{
						InheritFromEcuSharedData( ecuSharedDataRef.GetEcuSharedData() );
					}
				}
			}

			if ( iAddImportObjects )
			{
				ImportFromOwn( iFunctionalGroup );
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iBaseVariant">The base variant that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefBasicStructureView( VBaseVariant iBaseVariant, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VBasicStructure>();

			InheritFromOwn( iBaseVariant );

			// Protocol and functional group parents come in list order, and all of them come
			// before any shared data parent.
			if ( iBaseVariant.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iBaseVariant.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VProtocolRef protRef = parentRef as VProtocolRef ;
					if ( ( protRef != null ) && protRef.HasProtocol() )
					{
						InheritFromProtocol( protRef.GetProtocol() );
					}

					VFunctionalGroupRef funcGroupRef = parentRef as VFunctionalGroupRef ;
					if ( ( funcGroupRef != null ) && funcGroupRef.HasFunctionalGroup() )
					{
						InheritFromFunctionalGroup( funcGroupRef.GetFunctionalGroup() );
					}
				}

				foreach ( VParentRef parentRef in parentRefs )
				{
					VEcuSharedDataRef ecuSharedDataRef = parentRef as VEcuSharedDataRef ;
					if ( ( ecuSharedDataRef != null ) && ecuSharedDataRef.HasEcuSharedData() )
					{
						InheritFromEcuSharedData( ecuSharedDataRef.GetEcuSharedData() );
					}
				}
			}

			if ( iAddImportObjects )
			{
				ImportFromOwn( iBaseVariant );
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuVariant">The ECU variant that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefBasicStructureView( VEcuVariant iEcuVariant, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VBasicStructure>();

			InheritFromOwn( iEcuVariant );

			if ( iEcuVariant.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iEcuVariant.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VBaseVariantRef baseVarRef = parentRef as VBaseVariantRef ;
					if ( ( baseVarRef != null ) && baseVarRef.HasBaseVariant() )
					{
						// The base variant is added before the sibling ECU variants of the same base
						// variant, so for the same ID the base variant's entry wins.
						InheritFromBaseVariant( baseVarRef.GetBaseVariant() );
						InheritFromOtherEcuVariants(baseVarRef.GetBaseVariant(), iEcuVariant);
					}
				}

				foreach ( VParentRef parentRef in parentRefs )
				{
					VEcuSharedDataRef ecuSharedDataRef = parentRef as VEcuSharedDataRef ;
					if ( ( ecuSharedDataRef != null ) && ecuSharedDataRef.HasEcuSharedData() )
					{
						InheritFromEcuSharedData( ecuSharedDataRef.GetEcuSharedData() );
					}
				}
			}

			if ( iAddImportObjects )
			{
				ImportFromOwn( iEcuVariant );
			}
		}

		/// <summary>
		/// Adds the own structures of linked shared data layers, one level only. Shared data layers
		/// skip this step.
		/// </summary>
		private void ImportFromOwn( VDiagLayer iDiagLayer )
		{
			if ( !( iDiagLayer is VEcuSharedData ) && iDiagLayer.HasEcuSharedDataLinkCollection() )
			{
				VEcuSharedDataLinkCollection importColl = iDiagLayer.EcuSharedDataLinkCollection();

				foreach ( VEcuSharedDataLink importObject in importColl )
				{
					if ( importObject.HasEcuSharedData() )
					{
						VEcuSharedData ecuShDa = importObject.GetEcuSharedData();

						InheritFromOwn( ecuShDa );
					}
				}
			}
		}

		/// <summary>
		/// Each DOP dispatches to a Visit method below. Only structures and environment data end up
		/// in the table.
		/// </summary>
		private void InheritFromOwn( VDiagLayer iDiagLayer )
		{
			if ( iDiagLayer.HasDiagDataDictionarySpec() )
			{
				VDiagDataDictionarySpec ddds = iDiagLayer.GetDiagDataDictionarySpec();

				//  DOPs
				VDopBaseCollection dopCollection = ddds.DopBaseCollection();

				foreach ( VDopBase dopBase in dopCollection )
				{
					dopBase.Accept( this );
				}
			}
		}

		void InheritFromProtocol( VProtocol iProtocol )
		{
			IdrefBasicStructureView basicStructureView = new IdrefBasicStructureView( iProtocol, false );

			InheritDops( basicStructureView );
		}

		void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData )
		{
			IdrefBasicStructureView basicStructureView = new IdrefBasicStructureView(iEcuSharedData, false);

			InheritDops( basicStructureView );
		}

		void InheritFromFunctionalGroup( VFunctionalGroup iFunctionalGroup )
		{
			IdrefBasicStructureView basicStructureView = new IdrefBasicStructureView( iFunctionalGroup, false );

			InheritDops( basicStructureView );
		}

		void InheritFromBaseVariant( VBaseVariant iBaseVariant )
		{
			IdrefBasicStructureView basicStructureView = new IdrefBasicStructureView( iBaseVariant, false );

			InheritDops( basicStructureView );
		}

		/// <summary>
		/// Adds the own structures of every other ECU variant in the document that shares
		/// iBaseVariant, without their parents or imports.
		/// </summary>
		void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
		{
			VDiagLayerContainerCollection dlcCollection = iBaseVariant.GetRootElement().DiagLayerContainerCollection();

			foreach (VDiagLayerContainer dlc in dlcCollection)
			{
				foreach (VDiagLayer dLayer in dlc.DiagLayerCollection())
				{
					VEcuVariant eV = dLayer as VEcuVariant;
					if (eV != null && eV != iExceptEcuVariant && ViewHelper.GetBaseVariantForEcuVariant(eV) == iBaseVariant)
					{
						InheritFromOwn(eV);

					}
				}
			}
		}

		/// <summary>
		/// Merges another view into this one. IDs already present keep their current entry.
		/// </summary>
		private void InheritDops( IdrefBasicStructureView iBasicStructureView )
		{
			using( IEnumerator<KeyValuePair<string, VBasicStructure>> iter = iBasicStructureView.GetEnumerator() )
			{
				while( iter.MoveNext() )
				{
					this.Add( iter.Current.Value );
				}
			}
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		public void Add( VBasicStructure iElementToAdd )
		{
			// A null ID is never stored, and a duplicate ID is ignored, so the first add wins.
			string key = iElementToAdd.GetId();
			if ( key != null && ! mCollection.ContainsKey( key ) )
			{
				mCollection.Add( key, iElementToAdd );
			}
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		public void Remove( VBasicStructure iElementToRemove )
		{
			// Removal is by ID, so this removes whatever entry holds that ID.
			string key = iElementToRemove.GetId();
			if ( key != null )
			{
				mCollection.Remove( key );
			}
		}

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count()
		{
			return mCollection.Count;
		}

		/// <summary>
		/// Removes all items from the list.
		/// </summary>
		public void Clear()
		{
			mCollection.Clear();
		}

		/// <summary>
		/// Finds the item with the specified ID.
		/// </summary>
		public VBasicStructure Find( string iId )
		{
			// Returns null for a null ID or an ID that is not present.
			if ( iId != null && mCollection.ContainsKey( iId ) )
			{
				return mCollection[iId];
			}
			return null;
		}

		public IEnumerator<KeyValuePair<string,VBasicStructure>> GetEnumerator()
		{
			return mCollection.GetEnumerator();
		}

		private readonly Dictionary<string,VBasicStructure> mCollection;

		#region VDopBaseVisitor members

		public override void VisitStructure( VStructure visited )
		{
			Add( visited );
		}

		public override void VisitEnvData( VEnvData visited )
		{
			Add( visited );
		}

		/// <summary>
		/// The remaining DOP kinds are not basic structures and are deliberately left out of the
		/// table.
		/// </summary>
		public override void VisitDataObjectProp( VDataObjectProp visited )
		{
		}

		public override void VisitDtcDop( VDtcDop visited )
		{
		}

		public override void VisitDynamicEndmarkerField( VDynamicEndmarkerField visited )
		{
		}

		public override void VisitDynamicLengthField( VDynamicLengthField visited )
		{
		}

		public override void VisitEndOfPduField( VEndOfPduField visited )
		{
		}

		public override void VisitEnvDataDesc( VEnvDataDesc visited )
		{
		}

		public override void VisitMux( VMux visited )
		{
		}

		public override void VisitStaticField( VStaticField visited )
		{
		}

		#endregion
	}
}
