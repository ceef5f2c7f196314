/*
 * Visitor that builds a ValidComparamsAndRefsView for a diagnostic layer and passes the diag
 * service given at construction into each view. CreateComparamsAndRefsView resets the result and
 * calls the layer's Accept, which dispatches to the matching Visit override; the create method
 * then returns whatever that override stored.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	[Serializable]
	public class OpBuildValidComparamsAndRefsView : VDiagLayerVisitor
	{
		ValidComparamsAndRefsView mpValidComparamsAndRefsView;
		private readonly VDiagService mDiagService;

		#region methods

		/// <summary>
		/// With a null service, the views skip service comparam refs and collect only the layer's
		/// own and inherited ones.
		/// </summary>
		public OpBuildValidComparamsAndRefsView(VDiagService iDiagService=null)
		{
			mpValidComparamsAndRefsView = null;
			mDiagService = iDiagService;
		}

		public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
		{
			// ECU shared data gets no view, so creating one for it returns null.
			mpValidComparamsAndRefsView = null;
		}

		public override void VisitProtocol(VProtocol iProtocol)
		{
			mpValidComparamsAndRefsView = new ValidComparamsAndRefsView(iProtocol, mDiagService);
		}

		public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
		{
			mpValidComparamsAndRefsView = new ValidComparamsAndRefsView(iFunctionalGroup, mDiagService);
		}

		public override void VisitBaseVariant(VBaseVariant iBaseVariant)
		{
			mpValidComparamsAndRefsView = new ValidComparamsAndRefsView(iBaseVariant, mDiagService);
		}

		public override void VisitEcuVariant(VEcuVariant iEcuVariant)
		{
			mpValidComparamsAndRefsView = new ValidComparamsAndRefsView(iEcuVariant, mDiagService);
		}

		public ValidComparamsAndRefsView CreateComparamsAndRefsView(VDiagLayer iDiagLayer)
		{
			// Reset so that a layer type without a storing override returns null rather than an
			// earlier view.
			this.mpValidComparamsAndRefsView = null;
			iDiagLayer.Accept(this);
			return this.mpValidComparamsAndRefsView;
		}

		#endregion
	}
}
