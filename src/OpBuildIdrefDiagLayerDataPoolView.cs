/*
 * Builds an IdrefDiagLayerDataPoolView for a diagnostic layer by double dispatch:
 * CreateIdrefDiagLayerDataPoolView clears the shared field and calls Accept on the layer, and the
 * Visit override that matches the layer's concrete type fills the field with a view built from
 * that layer. The field only carries the result from the visit back to the caller, so calls on one
 * instance must not interleave.
 */
using System;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	[Serializable()]
	public class OpBuildIdrefDiagLayerDataPoolView : VDiagLayerVisitor
	{
		public OpBuildIdrefDiagLayerDataPoolView() :
			base()
		{
			this.mpIdrefDiagLayerDataPoolView = null;
		}

		public override void VisitEcuSharedData( VEcuSharedData iEcuSharedData )
		{
			this.mpIdrefDiagLayerDataPoolView = new IdrefDiagLayerDataPoolView( iEcuSharedData );
		}

		public override void VisitProtocol( VProtocol iProtocol )
		{
			this.mpIdrefDiagLayerDataPoolView = new IdrefDiagLayerDataPoolView( iProtocol );
		}

		public override void VisitFunctionalGroup( VFunctionalGroup iFunctionalGroup )
		{
			this.mpIdrefDiagLayerDataPoolView = new IdrefDiagLayerDataPoolView( iFunctionalGroup );
		}

		public override void VisitBaseVariant( VBaseVariant iBaseVariant )
		{
			this.mpIdrefDiagLayerDataPoolView = new IdrefDiagLayerDataPoolView( iBaseVariant );
		}

		public override void VisitEcuVariant( VEcuVariant iEcuVariant )
		{
			this.mpIdrefDiagLayerDataPoolView = new IdrefDiagLayerDataPoolView( iEcuVariant );
		}

		public IdrefDiagLayerDataPoolView CreateIdrefDiagLayerDataPoolView( VOdxElement iOdxElement )
		{
			IdrefDiagLayerDataPoolView idrefDiagLayerDataPoolView = null;

			// Elements that are not diagnostic layers skip the visit and yield null.
			if (iOdxElement is VDiagLayer)
			{
				idrefDiagLayerDataPoolView = CreateIdrefDiagLayerDataPoolView((VDiagLayer)iOdxElement);
			}

			return idrefDiagLayerDataPoolView;
		}

		public IdrefDiagLayerDataPoolView CreateIdrefDiagLayerDataPoolView( VDiagLayer iDiagLayer )
		{
			// Reset first so a layer whose visit sets nothing yields null rather than the view
			// from a previous call.
			mpIdrefDiagLayerDataPoolView = null;
			iDiagLayer.Accept( this );

			return mpIdrefDiagLayerDataPoolView;
		}

		public void DestroyIdrefDiagLayerDataPoolView(IdrefDiagLayerDataPoolView iIdrefDiagLayerDataPoolView)
		{
			iIdrefDiagLayerDataPoolView = null;
		}

		private IdrefDiagLayerDataPoolView mpIdrefDiagLayerDataPoolView;
	}
}
