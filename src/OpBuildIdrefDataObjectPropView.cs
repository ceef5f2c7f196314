/*
 * Builds an IdrefDataObjectPropView for an ODX element, using the visitor for diag layers and a
 * direct constructor call for a comparam spec. The diag-layer path clears the result field, lets
 * Accept call the Visit override matching the layer's concrete type, and returns the view that
 * override stored.
 */
using System;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews {
    [Serializable]
    public class OpBuildIdrefDataObjectPropView : VDiagLayerVisitor {
        /// <summary>
        /// Written by the Visit overrides and read back by the VDiagLayer overload of
        /// CreateIdrefDataObjectPropView.
        /// </summary>
        private IdrefDataObjectPropView mpIdrefDataObjectPropView;

        public OpBuildIdrefDataObjectPropView() {
            mpIdrefDataObjectPropView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData) {
            mpIdrefDataObjectPropView = new IdrefDataObjectPropView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol) {
            mpIdrefDataObjectPropView = new IdrefDataObjectPropView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup) {
            mpIdrefDataObjectPropView = new IdrefDataObjectPropView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant) {
            mpIdrefDataObjectPropView = new IdrefDataObjectPropView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant) {
            mpIdrefDataObjectPropView = new IdrefDataObjectPropView(iEcuVariant);
        }

        /// <summary>
        /// Type dispatch: a VDiagLayer goes through the visitor, a VComparamSpec is built directly,
        /// and any other element, including null, returns null.
        /// </summary>
        public IdrefDataObjectPropView CreateIdrefDataObjectPropView(VOdxElement iOdxElement){
            if (iOdxElement is VDiagLayer) {
                return this.CreateIdrefDataObjectPropView((VDiagLayer)iOdxElement);
            } else if (iOdxElement is VComparamSpec) {
                return this.CreateIdrefDataObjectPropView((VComparamSpec)iOdxElement);
            } else {
                return null;
            }
        }

        public IdrefDataObjectPropView CreateIdrefDataObjectPropView(VDiagLayer iDiagLayer) {
            // Reset so an Accept that reaches no override returns null, not a stale view.
            mpIdrefDataObjectPropView = null;
            iDiagLayer.Accept(this);
            return mpIdrefDataObjectPropView;
        }

        /// <summary>
        /// Bypasses the visitor and leaves the result field untouched.
        /// </summary>
        public IdrefDataObjectPropView CreateIdrefDataObjectPropView(VComparamSpec iComparamSpec) {
            return new IdrefDataObjectPropView(iComparamSpec);
        }

        public void DestroyIdrefDataObjectPropView(IdrefDataObjectPropView iIdrefDataObjectPropView) {
            iIdrefDataObjectPropView = null;
        }
    } // END OF CLASS : OpBuildIdrefDataObjectPropView

} // END OF NAMESPACE
