using System;
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Maps each comparam valid for a logical link (or its physical vehicle link) to the link
	/// comparam ref or comparam ref that sets it; the first entry for a comparam wins.
	/// </summary>
	[Serializable]
	public class ValidComparamsAndLinkRefsView
	{
		readonly Dictionary<VComparam, VOdxlink> mCollection; //!< Collection

		readonly VPhysicalVehicleLink mPhysicalVehicleLink;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iLogicalLink">VLogicalLink instance to create collection from</param>
		/// <param name="atPhysicalVehicleLink">Flag if to respect physical vehicle link as a target</param>
		public ValidComparamsAndLinkRefsView(VLogicalLink iLogicalLink, bool atPhysicalVehicleLink)
		{
			mCollection = new Dictionary<VComparam, VOdxlink>();
			// A null link yields an empty view.
			if (iLogicalLink == null)
			{
				return;
			}

			if (!atPhysicalVehicleLink)// at Logical Link ...
			{// ...ignore a LinkComparamRefCollection of a PhysicalVehicleLink
				mPhysicalVehicleLink = null;
			}
			else // ... take the LinkComparamRefCollection of a PhysicalVehicleLink as target
			{
				if (iLogicalLink.HasPhysicalVehicleLinkRef() &&
					iLogicalLink.GetPhysicalVehicleLinkRef().HasPhysicalVehicleLink())
				{// a valid target is detected => use this
					mPhysicalVehicleLink = iLogicalLink.GetPhysicalVehicleLinkRef().GetPhysicalVehicleLink();
				}

				// When the physical vehicle link is requested but cannot be resolved, the view
				// stays empty rather than falling back to the logical link.
				if (mPhysicalVehicleLink == null) // => no valid PhysicalVehicleLink found
				{
					return;
				}
			}

			HandleLogicalLink(iLogicalLink);
		}

		private void HandleLogicalLink(VLogicalLink logicalLink)
		{
			VBaseVariant variant;
			VFunctionalGroup functionalGroup;
			VProtocol protocol;

			if (!HasValidLayerCombination(logicalLink, out protocol, out functionalGroup, out variant))
			{
				return;
			}

			// A link referencing only a base variant is accepted only if exactly one protocol is
			// in the variant's data pool; zero or several leave the view empty.
			if (protocol == null && functionalGroup == null && variant != null)
			{
				OpBuildIdrefDiagLayerDataPoolView opDataPoolView = new OpBuildIdrefDiagLayerDataPoolView();
				IdrefDiagLayerDataPoolView dataPoolView = opDataPoolView.CreateIdrefDiagLayerDataPoolView(variant);
				int nrOfProtocols = 0;
				foreach (KeyValuePair<string, VDiagLayer> kvpIt in dataPoolView)
				{
					protocol = kvpIt.Value as VProtocol;
					if (protocol != null)
						++nrOfProtocols;
				}
				if (nrOfProtocols != 1)
				{
					return;
				}
			}

			OpBuildValidComparamsAndRefsView opBuildCollection = new OpBuildValidComparamsAndRefsView();
			ValidComparamsAndRefsView collectionView;
			// The most specific referenced layer is used: functional group, then base variant,
			// then protocol.
			if (functionalGroup != null)
			{
				collectionView = opBuildCollection.CreateComparamsAndRefsView(functionalGroup);
			}
			else if (variant != null)
			{
				collectionView = opBuildCollection.CreateComparamsAndRefsView(variant);
			}
			else
			{
				collectionView = opBuildCollection.CreateComparamsAndRefsView(protocol);
			}

			VLinkComparamRefCollection linkComparamRefCollection = (mPhysicalVehicleLink != null) ? mPhysicalVehicleLink.LinkComparamRefCollection() : logicalLink.LinkComparamRefCollection();
			// 1) Only add those Comparams, that exist in the target layer (not from the SCC LinkComparams, but only from local ones, e.g. maybe dependent upon test requirements)
			// 2) Only add those Comparams, that are defined within the LinkComparamRefs of the selected target (not only those from the target layer!)
			// 3) Add "Union" of 1) and 2)
			AddComparamsFromLinkComparamRefCollection(linkComparamRefCollection);
			// Link comparam refs are added before layer entries, so on a duplicate comparam the
			// link-level ref wins over the layer's ref.
			AddViewEntries(collectionView);
		}

		/// <summary>
		/// Adds (Comparam, Link) to the collection.
		/// </summary>
		/// <param name="iElementToAdd">VComparam to add if not already in collection</param>
		private void Add(VComparam iElementToAdd, VOdxlink iRefToAdd)
		{
			if (iElementToAdd != null && !mCollection.ContainsKey(iElementToAdd))
			{
				mCollection.Add(iElementToAdd, iRefToAdd);
			}
		}

		/// <summary>
		/// Gets the count of the collection.
		/// </summary>
		/// <returns>number of VComparam in collection</returns>
		public int Count()
		{
			return this.mCollection.Count;

		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			this.mCollection.Clear();
		}

		/// <summary>
		/// Checks if a VComparam is in the collection.
		/// </summary>
		/// <param name="iComparam">the VComparam to check for</param>
		/// <returns>true if element is located in collection; else false</returns>
		public bool Contains(VComparam iComparam)
		{
			return (iComparam != null && mCollection.ContainsKey(iComparam));
		}

		/// <summary>
		/// Checks if a (VComparam, VComparamRef) pair is in the collection.
		/// </summary>
		/// <param name="iComparam">the VComparam to check for</param>
		/// <param name="iRef">the ComparamRef to check for</param>
		/// <returns>true if the pais is located in collection; else false</returns>
		public bool Contains(VComparam iComparam, VOdxlink iRef)
		{
			if (iComparam != null && mCollection.ContainsKey(iComparam))
			{
				// A stored null ref matches only a null argument, so Equals is never called on
				// null.
				if(mCollection[iComparam] == null)
					return iRef == null;

				return mCollection[iComparam].Equals(iRef);
			}

			return false;
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="iComparam">The key whose value to get</param>
		/// <returns>If the VComparam contains the specified VId, returns the reference that relates th the VComparam instance; otherwise null</returns>
		public VOdxlink GetValue(VComparam iComparam)
		{
			if (iComparam != null && mCollection.ContainsKey(iComparam))
			{
				// Returns the stored ref only when it is a link comparam ref or a comparam ref;
				// any other link type gives null.
				VLinkComparamRef lcr = mCollection[iComparam] as VLinkComparamRef;
				if(lcr != null)
					return lcr;

				VComparamRef cr = mCollection[iComparam] as VComparamRef;
				if(cr != null)
					return cr;
			}

			return null;
		}

		/// <summary>
		/// Provides an enumerator to iterate over stored items.
		/// </summary>
		/// <returns>enumerator for collection</returns>
		public IEnumerator<KeyValuePair<VComparam, VOdxlink>> GetEnumerator()
		{
			return this.mCollection.GetEnumerator();
		}

		private void AddViewEntries(ValidComparamsAndRefsView view)
		{
			foreach (KeyValuePair<VComparam, VComparamRef> kvp in view)
			{
				Add(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Addition of ComparamRef objects valid for the collection.
		/// </summary>
		/// <param name="iCollection">ComparamRefs to add</param>
		private void AddComparamsFromLinkComparamRefCollection(VLinkComparamRefCollection iCollection)
		{
			if (iCollection == null)
			{
				return;
			}

			foreach (VLinkComparamRef it in iCollection)
			{
				if (it.HasComparam())
					Add(it.GetComparam(), it);
			}
		}

		/// <summary>
		/// Accepted combinations: protocol alone, protocol with a functional group or base variant
		/// whose data pool contains that protocol, or base variant alone. Referencing both a
		/// functional group and a base variant is rejected. The out values may be partly set even
		/// when false is returned.
		/// </summary>
		private static bool HasValidLayerCombination(VLogicalLink logicalLink, out VProtocol p, out VFunctionalGroup fg, out VBaseVariant bv)
		{
			p = null;
			fg = null;
			bv = null;
			if (logicalLink == null)
			{
				return false;
			}

			if (logicalLink.HasProtocolRef()) // Protocol
			{
				if (logicalLink.GetProtocolRef().HasProtocol())
				{
					p = logicalLink.GetProtocolRef().GetProtocol();
					if (!logicalLink.HasFunctionalGroupRef() && !logicalLink.HasBaseVariantRef())
					{
						return true;
					}

					if (logicalLink.HasFunctionalGroupRef() && !logicalLink.HasBaseVariantRef())  // Protocol + FG
					{
						if (logicalLink.GetFunctionalGroupRef().HasFunctionalGroup())
						{
							fg = logicalLink.GetFunctionalGroupRef().GetFunctionalGroup();

							OpBuildIdrefDiagLayerDataPoolView opDataPoolView = new OpBuildIdrefDiagLayerDataPoolView();
							IdrefDiagLayerDataPoolView pool = opDataPoolView.CreateIdrefDiagLayerDataPoolView(fg);
							if (pool.Contains(p))
							{
								return true;
							}
						}

						return false;
					}

					if (logicalLink.HasBaseVariantRef() && !logicalLink.HasFunctionalGroupRef())  // Protocol + BV
					{
						if (logicalLink.GetBaseVariantRef().HasBaseVariant())
						{
							bv = logicalLink.GetBaseVariantRef().GetBaseVariant();

							OpBuildIdrefDiagLayerDataPoolView opDataPoolView = new OpBuildIdrefDiagLayerDataPoolView();
							IdrefDiagLayerDataPoolView pool = opDataPoolView.CreateIdrefDiagLayerDataPoolView(bv);
							if (pool.Contains(p))
							{
								return true;
							}
						}

						return false;
					}
				}

				return false;
			}

			// A functional group without a protocol is never valid.
			if (logicalLink.HasBaseVariantRef() && !logicalLink.HasFunctionalGroupRef() && !logicalLink.HasProtocolRef())  // BV only
			{
				if (logicalLink.GetBaseVariantRef().HasBaseVariant())
				{
					bv = logicalLink.GetBaseVariantRef().GetBaseVariant();
					return true;
				}
			}

			return false;
		}

	}
}
