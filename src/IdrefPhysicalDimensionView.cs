using System;
using System.Collections;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Table of physical dimensions by ID as seen from one diagnostic layer. Entries are added in
	/// order of precedence and the first entry for an ID wins, so the layer's own dimensions shadow
	/// inherited ones and inherited ones shadow imported ones.
	/// </summary>
	[Serializable()]
	public class IdrefPhysicalDimensionView
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuSharedData">The ECU shared data that defines the context.</param>
		public IdrefPhysicalDimensionView( VEcuSharedData iEcuSharedData ) : this( iEcuSharedData, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iProtocol">The protocol that defines the context.</param>
		public IdrefPhysicalDimensionView( VProtocol iProtocol ) : this( iProtocol, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iFunctionalGroup">The functional group that defines the context.</param>
		public IdrefPhysicalDimensionView( VFunctionalGroup iFunctionalGroup ) : this( iFunctionalGroup, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iBaseVariant">The base variant that defines the context.</param>
		public IdrefPhysicalDimensionView( VBaseVariant iBaseVariant ) : this( iBaseVariant, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuVariant">The ECU variant that defines the context.</param>
		public IdrefPhysicalDimensionView( VEcuVariant iEcuVariant ) : this( iEcuVariant, true ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iEcuSharedData">The ECU shared data that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefPhysicalDimensionView( VEcuSharedData iEcuSharedData, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			// The layer's own dimensions go in first so they take precedence over anything added
			// later under the same ID.
			InheritFromOwn( iEcuSharedData );

			if ( iAddImportObjects )
			{
				// Imports come last, so an imported dimension shows only where no own or inherited
				// one has its ID.
				ImportFromOwn( iEcuSharedData );
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iProtocol">The Protocol that defines the context.</param>
		/// <param name="iAddImportObjects">Specifies whether imported shared objects should be added too or not.</param>
		public IdrefPhysicalDimensionView( VProtocol iProtocol, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			InheritFromOwn( iProtocol );

			// Parent layers are taken after the own ones and before the imports, because Add keeps
			// the first entry for each ID.
			if ( iProtocol.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iProtocol.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VEcuSharedDataRef ecuSharedDataRef = parentRef as VEcuSharedDataRef ;
					if ( ( ecuSharedDataRef != null ) && ecuSharedDataRef.HasEcuSharedData() )
					{
						// The nested view is built without imports, so the parent's own imports
						// are not passed on to this layer.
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
		public IdrefPhysicalDimensionView( VFunctionalGroup iFunctionalGroup, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			InheritFromOwn( iFunctionalGroup );

			// Parents are added after the own entries and before the imports, because Add keeps
			// the first entry per ID.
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

				// A second pass over the same references, so that every protocol parent outranks
				// every shared data parent, whatever their order in the list.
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
		public IdrefPhysicalDimensionView( VBaseVariant iBaseVariant, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			InheritFromOwn( iBaseVariant );

			// Protocol and functional group parents are taken in list order, and both kinds come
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

				// Shared data parents are added last among the parents, so they lose to protocol
				// and functional group parents on the same ID.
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
		public IdrefPhysicalDimensionView( VEcuVariant iEcuVariant, bool iAddImportObjects )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			InheritFromOwn( iEcuVariant );

			// Parents are added after the own entries and before the imports, because Add keeps
			// the first entry per ID.
			if ( iEcuVariant.HasParentRefCollection() ) // should come first to obey precedence rule
			{
				VParentRefCollection parentRefs = iEcuVariant.ParentRefCollection();

				foreach ( VParentRef parentRef in parentRefs )
				{
					VBaseVariantRef baseVarRef = parentRef as VBaseVariantRef ;
					if ( ( baseVarRef != null ) && baseVarRef.HasBaseVariant() )
					{
						// The base variant's dimensions are added before the own dimensions of
						// sibling ECU variants of the same base variant, so for the same ID the
						// base variant's entry wins over a sibling's.
						InheritFromBaseVariant( baseVarRef.GetBaseVariant() );
						InheritFromOtherEcuVariants( baseVarRef.GetBaseVariant(), iEcuVariant );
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
		/// Constructor.
		/// </summary>
		/// <param name="iComparamSpec">The comparam spec that defines the context.</param>
		public IdrefPhysicalDimensionView( VComparamSpec iComparamSpec )
		{
			mCollection = new Dictionary<string, VPhysicalDimension >();

			if ( iComparamSpec.HasUnitSpec() )
			{
				VUnitSpec unitSpec = iComparamSpec.GetUnitSpec();
				if ( unitSpec.HasPhysicalDimensionCollection() )
				{
					VPhysicalDimensionCollection physDimColl = unitSpec.PhysicalDimensionCollection();

					foreach ( VPhysicalDimension physDim in physDimColl )
					{
						Add( physDim );
					}
				}
			}
		}

		/// <summary>
		/// Adds the own dimensions of every linked shared data layer. The links of those layers are
		/// not followed, so an import reaches one level only.
		/// </summary>
		private void ImportFromOwn( VDiagLayer iDiagLayer )
		{
			// A shared data layer never takes its own import links into account here.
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

		private void InheritFromOwn( VDiagLayer iDiagLayer )
		{
			if ( iDiagLayer.HasDiagDataDictionarySpec() )
			{
				VDiagDataDictionarySpec ddds = iDiagLayer.GetDiagDataDictionarySpec();

				//  PhysicalDimensions
				if ( ddds.HasUnitSpec() )
				{
					VUnitSpec us = ddds.GetUnitSpec();

					if ( us.HasPhysicalDimensionCollection() )
					{
						VPhysicalDimensionCollection physDimColl = us.PhysicalDimensionCollection();

						foreach ( VPhysicalDimension physDim in physDimColl )
						{
							Add( physDim );
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a separate view of the parent without imports and merges it. Entries whose ID is
		/// already present are skipped.
		/// </summary>
		void InheritFromProtocol( VProtocol iProtocol )
		{
			IdrefPhysicalDimensionView ipdView = new IdrefPhysicalDimensionView( iProtocol, false );

			InheritPhysicalDimensions( ipdView );
		}

		void InheritFromEcuSharedData( VEcuSharedData iEcuSharedData )
		{
			IdrefPhysicalDimensionView ipdView = new IdrefPhysicalDimensionView( iEcuSharedData, false );

			InheritPhysicalDimensions( ipdView );
		}

		void InheritFromFunctionalGroup( VFunctionalGroup iFunctionalGroup )
		{
			IdrefPhysicalDimensionView ipdView = new IdrefPhysicalDimensionView( iFunctionalGroup, false );

			InheritPhysicalDimensions( ipdView );
		}

		void InheritFromBaseVariant( VBaseVariant iBaseVariant )
		{
			IdrefPhysicalDimensionView ipdView = new IdrefPhysicalDimensionView( iBaseVariant, false );

			InheritPhysicalDimensions( ipdView );
		}

		/// <summary>
		/// Adds the own dimensions of every ECU variant in the whole document whose base variant is
		/// iBaseVariant, except iExceptEcuVariant. Only their own entries are taken, not their
		/// parents or imports.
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
		private void InheritPhysicalDimensions( IdrefPhysicalDimensionView iPhysicalDimensionView )
		{
			using( IEnumerator<KeyValuePair<string, VPhysicalDimension>> iter = iPhysicalDimensionView.GetEnumerator() )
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
		public void Add( VPhysicalDimension iElementToAdd )
		{
			// An element with a null ID is never stored, and a duplicate ID is silently ignored,
			// so the earliest add wins.
			string key = iElementToAdd.GetId();
			if ( key != null && ! mCollection.ContainsKey( key ) )
			{
				mCollection.Add( key, iElementToAdd );
			}
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		public void Remove( VPhysicalDimension iElementToRemove )
		{
			// Removal is by ID, so this removes whatever entry holds that ID, even if it is a
			// different object.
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
		public VPhysicalDimension Find( string iId )
		{
			// Returns null for a null ID or an ID that is not present.
			if ( iId != null && mCollection.ContainsKey( iId ) )
			{
				return mCollection[iId];
			}
			return null;
		}

		public IEnumerator<KeyValuePair<string,VPhysicalDimension>> GetEnumerator()
		{
			return mCollection.GetEnumerator();
		}

		private readonly Dictionary<string,VPhysicalDimension> mCollection;
	}
}
