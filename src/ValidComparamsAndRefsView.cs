using System;
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Maps each comparam valid for a layer to the comparam ref that sets it, or to null when it
	/// comes only from the comparam spec. The first addition wins, so sources are added from most
	/// to least specific: service, local refs, then parents or spec.
	/// </summary>
	[Serializable]
	public class ValidComparamsAndRefsView
	{
		readonly Dictionary<VComparam, VComparamRef> mCollection; //!< Collection

		/// <summary>
		/// Constructor derived from protocol.
		/// </summary>
		/// <param name="iProtocol">protocol to gnerate the view for</param>
		public ValidComparamsAndRefsView(VProtocol iProtocol, VDiagService iDiagService = null)
		{
			mCollection = new Dictionary<VComparam, VComparamRef>();

			// Service refs go first so they take priority over the layer's own refs.
			AddComparamRefsFromService(iDiagService, iProtocol);
			AddComparamsFromComparamRefCollection(iProtocol.ComparamRefCollection());

			if (iProtocol.HasComparamSpecRef())
			{
				VComparamSpecLink csl = iProtocol.GetComparamSpecRef();
				if (csl.HasComparamSpec())
				{
					// Spec comparams come last with a null ref, so they only fill in comparams no
					// ref has set.
					InheritFromComparamSpec(csl.GetComparamSpec());
				}
			}
		}

		/// <summary>
		/// Constructor derived from functional group.
		/// </summary>
		/// <param name="iFunctionalGroup">functional group to gnerate the view for</param>
		public ValidComparamsAndRefsView(VFunctionalGroup iFunctionalGroup, VDiagService iDiagService = null)
			: this(iFunctionalGroup, false, iDiagService)
		{
		}

		/// <summary>
		/// Constructor derived from functional group and a boolean flag if ComparamRefs of the functional group should be skipped.
		/// </summary>
		/// <param name="iFunctionalGroup">functional group to gnerate the view for</param>
		/// <param name="skipLocalComparamrefs">boolean flag if ComparamRefs of the functional group should be skipped</param>
		private ValidComparamsAndRefsView(VFunctionalGroup iFunctionalGroup, bool skipLocalComparamrefs, VDiagService iDiagService = null)
		{
			mCollection = new Dictionary<VComparam, VComparamRef>();

			// Used when inheriting from a functional group: only what it gets from its protocol
			// parents is taken over, not its own refs.
			if (!skipLocalComparamrefs)
			{
				AddComparamRefsFromService(iDiagService, iFunctionalGroup);
				AddComparamsFromComparamRefCollection(iFunctionalGroup.ComparamRefCollection());
			}


			if (iFunctionalGroup.HasParentRefCollection())
			{
				VParentRefCollection parents = iFunctionalGroup.ParentRefCollection();
				foreach (VParentRef parent in parents)
				{
					VProtocolRef pr = parent as VProtocolRef;
					if (pr != null && pr.HasProtocol())
					{
						InheritFromProtocol(pr.GetProtocol());
					}
				}
			}
		}

		/// <summary>
		/// Constructor derived from base variant.
		/// </summary>
		/// <param name="iBaseVariant">base variant to generate the view for</param>
		public ValidComparamsAndRefsView(VBaseVariant iBaseVariant, VDiagService iDiagService = null)
		{
			mCollection = new Dictionary<VComparam, VComparamRef>();

			AddComparamRefsFromService(iDiagService, iBaseVariant);
			AddComparamsFromComparamRefCollection(iBaseVariant.ComparamRefCollection());

			if (iBaseVariant.HasParentRefCollection())
			{
				VParentRefCollection parents = iBaseVariant.ParentRefCollection();
				foreach (VParentRef parent in parents)
				{
					VProtocolRef pr = parent as VProtocolRef;
					if (pr != null && pr.HasProtocol())
					{
						InheritFromProtocol(pr.GetProtocol());
					}

					// A parent ref is tested as both protocol and functional group; parents are
					// handled in collection order, so an earlier parent wins on a shared comparam.
					VFunctionalGroupRef fgr = parent as VFunctionalGroupRef;
					if (fgr != null && fgr.HasFunctionalGroup())
					{
						InheritFromFunctionalGroup(fgr.GetFunctionalGroup());
					}
				}
			}
		}

		/// <summary>
		/// Constructor derived from ecu variant.
		/// </summary>
		/// <param name="iEcuVariant">ecu variant to generate the view for</param>
		public ValidComparamsAndRefsView(VEcuVariant iEcuVariant, VDiagService iDiagService = null)
		{
			mCollection = new Dictionary<VComparam, VComparamRef>();

			AddComparamRefsFromService(iDiagService, iEcuVariant);
			AddComparamsFromComparamRefCollection(iEcuVariant.ComparamRefCollection());

			if (iEcuVariant.HasParentRefCollection())
			{
				VParentRefCollection parents = iEcuVariant.ParentRefCollection();
				foreach (VParentRef parent in parents)
				{
					VBaseVariantRef bvr = parent as VBaseVariantRef;
					if (bvr != null && bvr.HasBaseVariant())
					{
						InheritFromBaseVariant(bvr.GetBaseVariant());
					}
				}
			}
		}

		private void InheritFromProtocol(VProtocol iProtocol)
		{
			// Parent views are built without the service, so service refs come only from the layer
			// being viewed.
			ValidComparamsAndRefsView inheritView = new ValidComparamsAndRefsView(iProtocol);
			InheritComparams(inheritView);
		}

		private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
		{
			// A base variant inherits a functional group's protocol comparams but not that group's
			// own comparam refs.
			ValidComparamsAndRefsView inheritView = new ValidComparamsAndRefsView(iFunctionalGroup, true);
			InheritComparams(inheritView);
		}

		private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
		{
			ValidComparamsAndRefsView inheritView = new ValidComparamsAndRefsView(iBaseVariant);
			InheritComparams(inheritView);
		}

		/// <summary>
		/// Inherit ComparamRefs to this collection.
		/// </summary>
		/// <param name="iComparamView">layer to inherit from</param>
		private void InheritComparams(ValidComparamsAndRefsView iComparamView)
		{
			// inherit comparams from parents
			foreach (KeyValuePair<VComparam, VComparamRef> kvpCollectionIt in iComparamView)
			{
				Add(kvpCollectionIt.Key, kvpCollectionIt.Value);
			}
		}

		private void AddComparamRefsFromService(VDiagService iDiagService, VDiagLayer iDiagLayer)
		{
			if (iDiagService == null)
				return;

			// The service's own refs go first; then same-named services across the layer's data
			// pool add refs, with duplicates ignored.
			AddComparamsFromComparamRefCollection(iDiagService.ComparamRefCollection());

			// Without a layer only the given service's refs are added.
			if (iDiagLayer == null)
				return;

			string shortName = iDiagService.GetShortName();
			OpBuildIdrefDiagLayerDataPoolView opDataPoolView = new OpBuildIdrefDiagLayerDataPoolView();
			IdrefDiagLayerDataPoolView dataPool = opDataPoolView.CreateIdrefDiagLayerDataPoolView(iDiagLayer);
			foreach (KeyValuePair<string, VDiagLayer> kvp in dataPool)
			{
				if (kvp.Value.HasDiagCommProxyCollection())
				{
					foreach (IDiagCommProxy diagCommProxy in kvp.Value.DiagCommProxyCollection())
					{
						VDiagService service = diagCommProxy.GetAsDiagService();
						// Services are matched by short name only, so every same-named service in
						// the data pool contributes.
						if (service != null && service.GetShortName().Equals(shortName))
						{
							AddComparamsFromComparamRefCollection(service.ComparamRefCollection());
						}
					}
				}
			}
		}

		/// <summary>
		/// Addition of ComparamRef objects valid for the collection.
		/// </summary>
		/// <param name="iCollection">ComparamRefs to add</param>
		private void AddComparamsFromComparamRefCollection(VComparamRefCollection iCollection)
		{
			if (iCollection == null)
				return;

			foreach (VComparamRef it in iCollection)
			{
				if (it.HasComparam())
					Add(it.GetComparam(), it);
			}
		}

		/// <summary>
		/// Inherit Comparams to this collection.
		/// </summary>
		/// <param name="iComparamSpec">Comparam specification to inherit comparams from</param>
		private void InheritFromComparamSpec(VComparamSpec iComparamSpec)
		{
			if (iComparamSpec.HasComparamCollection())
			{
				foreach (VComparam it in iComparamSpec.ComparamCollection())
				{
					Add(it, null);
				}
			}
		}

		/// <summary>
		/// Adds (Comparam, ComparamRef) to the collection.
		/// </summary>
		/// <param name="iElementToAdd">VComparam to add if not already in collection</param>
		private void Add(VComparam iElementToAdd, VComparamRef iRefToAdd)
		{
			// A null comparam is ignored; an existing key is never overwritten.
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
		/// <param name="iComparamRef">the ComparamRef to check for</param>
		/// <returns>true if the pais is located in collection; else false</returns>
		public bool Contains(VComparam iComparam, VComparamRef iComparamRef)
		{
			if (iComparam != null && mCollection.ContainsKey(iComparam))
			{
				if(mCollection[iComparam] == null)
					return iComparamRef == null;

				return mCollection[iComparam].Equals(iComparamRef);
			}

			return false;
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="iComparam">The key whose value to get</param>
		/// <returns>If the VComparam contains the specified VId, returns the reference that relates th the VComparam instance; otherwise null</returns>
		public VComparamRef GetValue(VComparam iComparam)
		{
			if (iComparam != null && mCollection.ContainsKey(iComparam))
				return mCollection[iComparam];

			return null;
		}

		/// <summary>
		/// Provides an enumerator to iterate over stored items.
		/// </summary>
		/// <returns>enumerator for collection</returns>
		public IEnumerator<KeyValuePair<VComparam, VComparamRef>> GetEnumerator()
		{
			return this.mCollection.GetEnumerator();
		}
	}
}
