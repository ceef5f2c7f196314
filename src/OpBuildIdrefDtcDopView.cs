/*
 * Creates an IdrefDtcDopView for a diagnostic layer through the visitor pattern: the layer's
 * Accept calls back into the Visit override for its kind, which builds the view from that layer
 * into a shared field that the create method returns. A general ODX element is first narrowed to a
 * diagnostic layer.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefDtcDopView : VDiagLayerVisitor
    {
        private IdrefDtcDopView mpIdrefDtcDopView;

        public OpBuildIdrefDtcDopView()
        {
            mpIdrefDtcDopView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefDtcDopView = new IdrefDtcDopView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefDtcDopView = new IdrefDtcDopView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefDtcDopView = new IdrefDtcDopView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefDtcDopView = new IdrefDtcDopView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefDtcDopView = new IdrefDtcDopView(iEcuVariant);
        }

        public IdrefDtcDopView CreateIdrefDtcDopView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefDtcDopView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefDtcDopView CreateIdrefDtcDopView(VDiagLayer iDiagLayer)
        {
            // Without this reset, a layer type with no override here would return the view left
            // from an earlier call on this instance.
            mpIdrefDtcDopView = null;
            // A null layer throws here, unlike the VOdxElement overload, whose type test returns
            // null for it.
            iDiagLayer.Accept(this);
            return mpIdrefDtcDopView;
        }

        public void DestroyIdrefDtcDopView(IdrefDtcDopView iIdrefDtcDopView)
        {
            iIdrefDtcDopView = null;
        }
    }
}
