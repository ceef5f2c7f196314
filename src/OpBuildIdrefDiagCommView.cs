/*
 * Builds an IdrefDiagCommView for a diag layer through the visitor: CreateIdrefDiagCommView clears
 * the result field, lets Accept call the Visit override for the layer's concrete type, and returns
 * the view that override stored.
 */
using System;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews {

    [Serializable]
    public class OpBuildIdrefDiagCommView : VDiagLayerVisitor {
        /// <summary>
        /// Result slot shared between the Visit overrides and CreateIdrefDiagCommView; it holds
        /// only the latest view.
        /// </summary>
        private IdrefDiagCommView mpIdrefDiagCommView;

        public OpBuildIdrefDiagCommView() {
            mpIdrefDiagCommView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData) {
            mpIdrefDiagCommView = new IdrefDiagCommView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol) {
            mpIdrefDiagCommView = new IdrefDiagCommView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup) {
            mpIdrefDiagCommView = new IdrefDiagCommView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant) {
            mpIdrefDiagCommView = new IdrefDiagCommView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant) {
            mpIdrefDiagCommView = new IdrefDiagCommView(iEcuVariant);
        }

        /// <summary>
        /// Only diag layers are handled; any other element, or null, gives null, since no other
        /// view constructor is used here.
        /// </summary>
        public IdrefDiagCommView CreateIdrefDiagCommView(VOdxElement iOdxElement){
            if (iOdxElement is VDiagLayer) {
                return this.CreateIdrefDiagCommView((VDiagLayer)iOdxElement);
            } else {
                return null;
            }
        }

        public IdrefDiagCommView CreateIdrefDiagCommView(VDiagLayer iDiagLayer) {
            // Reset so a layer whose Accept reaches no override returns null rather than an
            // earlier result.
            mpIdrefDiagCommView = null;
            iDiagLayer.Accept(this);
            return mpIdrefDiagCommView;
        }

        public void DestroyIdrefDiagCommView(IdrefDiagCommView iIdrefDiagCommView) {
            iIdrefDiagCommView = null;
        }
    } // END OF CLASS : OpBuildIdrefDiagCommView

} // END OF NAMESPACE
