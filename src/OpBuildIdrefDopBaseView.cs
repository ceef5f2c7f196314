/*
 * Produces an IdrefDopBaseView for an ODX element by visiting it: only diagnostic layers qualify,
 * and each of the five layer kinds overridden here gets a view constructed from that same layer.
 * The view travels from the Visit override back to the caller through one field, which is reset
 * before every visit.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefDopBaseView : VDiagLayerVisitor
    {
        private IdrefDopBaseView mpIdrefDopBaseView;

        public OpBuildIdrefDopBaseView()
        {
            mpIdrefDopBaseView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefDopBaseView = new IdrefDopBaseView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefDopBaseView = new IdrefDopBaseView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefDopBaseView = new IdrefDopBaseView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefDopBaseView = new IdrefDopBaseView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefDopBaseView = new IdrefDopBaseView(iEcuVariant);
        }

        /// <summary>
        /// Any element that is not a VDiagLayer, null included, yields null; the cast makes the
        /// call bind to the VDiagLayer overload at compile time, and without it this method would
        /// call itself endlessly.
        /// </summary>
        public IdrefDopBaseView CreateIdrefDopBaseView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefDopBaseView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefDopBaseView CreateIdrefDopBaseView(VDiagLayer iDiagLayer)
        {
            mpIdrefDopBaseView = null;
            iDiagLayer.Accept(this);
            return mpIdrefDopBaseView;
        }

        public void DestroyIdrefDopBaseView(IdrefDopBaseView iIdrefDopBaseView)
        {
            iIdrefDopBaseView = null;
        }
    }
}
