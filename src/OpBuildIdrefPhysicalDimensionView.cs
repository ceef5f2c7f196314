/*
 * Builds an IdrefPhysicalDimensionView for a diagnostic layer or a comparam spec. For a layer, the
 * create method clears the shared field and calls the layer's Accept, which calls back the Visit
 * override for that concrete layer type. That override stores a new view built from the layer, and
 * the create method then returns the field. Comparam specs bypass the visitor and get a view
 * directly.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	[Serializable]
	public class OpBuildIdrefPhysicalDimensionView : VDiagLayerVisitor
	{
		IdrefPhysicalDimensionView mpIdrefPhysicalDimensionView;

		#region methods

		public OpBuildIdrefPhysicalDimensionView()
		{
			mpIdrefPhysicalDimensionView = null;
		}

		public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
		{
			mpIdrefPhysicalDimensionView = new IdrefPhysicalDimensionView(iEcuSharedData);
		}

		public override void VisitProtocol(VProtocol iProtocol)
		{
			mpIdrefPhysicalDimensionView = new IdrefPhysicalDimensionView(iProtocol);
		}

		public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
		{
			mpIdrefPhysicalDimensionView = new IdrefPhysicalDimensionView(iFunctionalGroup);
		}

		public override void VisitBaseVariant(VBaseVariant iBaseVariant)
		{
			mpIdrefPhysicalDimensionView = new IdrefPhysicalDimensionView(iBaseVariant);
		}

		public override void VisitEcuVariant(VEcuVariant iEcuVariant)
		{
			mpIdrefPhysicalDimensionView = new IdrefPhysicalDimensionView(iEcuVariant);
		}

		public IdrefPhysicalDimensionView CreateIdrefPhysicalDimensionView(VOdxElement iOdxElement)
		{
			// The casts make each call resolve at compile time to the layer overload or the spec
			// overload rather than recursing into this method.
			if(iOdxElement is VDiagLayer)
				return CreateIdrefPhysicalDimensionView((VDiagLayer)iOdxElement);
			if(iOdxElement is VComparamSpec)
				return CreateIdrefPhysicalDimensionView((VComparamSpec)iOdxElement);

			// Any other element type yields null.
			return null;
		}

		public IdrefPhysicalDimensionView CreateIdrefPhysicalDimensionView(VDiagLayer iDiagLayer)
		{
			// Cleared first so that, if no override stores a view for this layer type, the call
			// returns null instead of a view left from an earlier call.
			this.mpIdrefPhysicalDimensionView = null;
			iDiagLayer.Accept(this);
			return this.mpIdrefPhysicalDimensionView;
		}

		public IdrefPhysicalDimensionView CreateIdrefPhysicalDimensionView(VComparamSpec iComparamSpec)
		{
			return new IdrefPhysicalDimensionView(iComparamSpec);
		}

		public void DestroyIdrefPhysicalDimensionView(IdrefPhysicalDimensionView iIdrefPhysicalDimensionView)
		{
			iIdrefPhysicalDimensionView = null;
		}
		#endregion
	}
}
