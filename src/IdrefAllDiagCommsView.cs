using System;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Table of the diagnostic services and single ECU jobs of every layer in one document, by ID.
	/// There is no precedence here, and the first layer visited wins for a duplicate ID.
	/// </summary>
	[Serializable()]
	public class IdrefAllDiagCommsView
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iOdx">The ODX document.</param>
		public IdrefAllDiagCommsView( VOdx iOdx )
		{
			mCollection = new Dictionary<string, VDiagComm >();

			foreach( VDiagLayerContainer container in iOdx.DiagLayerContainerCollection() )
			{
				foreach( VDiagLayer layer in container.DiagLayerCollection() )
				{
					InheritFromOwn( layer );
				}
			}
		}

		private void InheritFromOwn( VDiagLayer iDiagLayer )
		{
			if( iDiagLayer.HasDiagCommProxyCollection() )
			{
				VDiagCommProxyCollection colDiagComms = iDiagLayer.DiagCommProxyCollection();
				foreach( IDiagCommProxy ldComm in colDiagComms  )
				{
					//NOTE SingleEcuJobs are just included because Views do not differ between DiagServices and SingleEcuJobs.
					// DiagnosticTroubleCodes are not part of comparameter context an not allowed in Ecu Jobs.
					if( ldComm.IsDiagService() || ldComm.IsSingleEcuJob() )
					{
						if( ldComm is VDiagComm )
						{
							Add( (VDiagComm)ldComm );
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		public void Add( VDiagComm iElementToAdd )
		{
			string key = iElementToAdd.GetId();
			// A null ID is never stored, and a duplicate ID is ignored, so the first add wins.
			if ( key != null && ! mCollection.ContainsKey( key ) )
			{
				mCollection.Add( key, iElementToAdd );
			}
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		public void Remove( VDiagComm iElementToRemove )
		{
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
		public VDiagComm Find( string iId )
		{
			// Returns null for a null ID or an ID that is not present.
			if ( iId != null && mCollection.ContainsKey( iId ) )
			{
				return mCollection[iId];
			}
			return null;
		}

		public IEnumerator<KeyValuePair<string,VDiagComm>> GetEnumerator()
		{
			return mCollection.GetEnumerator();
		}

		private readonly Dictionary<string,VDiagComm> mCollection;
	}
}
