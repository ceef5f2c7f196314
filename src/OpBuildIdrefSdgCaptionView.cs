using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Factory for IdrefSdgCaptionView; the last view it built is kept in a field.
	/// </summary>
	[Serializable]
	public class OpBuildIdrefSdgCaptionView
	{
		IdrefSdgCaptionView mIdrefSdgCaptionView;

		#region methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public OpBuildIdrefSdgCaptionView()
		{
			mIdrefSdgCaptionView = null;
		}

		/// <summary>
		/// creation of an IdrefSdgCaptionView.
		/// </summary>
		/// <param name="odxElement">VOdxElement for which to create creation </param>
		/// <returns>creation of an IdrefSdgCaptionView</returns>
		public IdrefSdgCaptionView CreateSdgCaptionView(VOdxElement odxElement)
		{
			// A layer takes precedence over a category: the category is looked up only when the
			// element has no owning diagnostic layer.
			VDiagLayer diagLayer = VOdxLinkUtil.GetLayer(odxElement) as VDiagLayer;
			if (diagLayer != null)
				return CreateSdgCaptionView(diagLayer);

			VOdxCategory odxCategory = VOdxLinkUtil.GetCategory(odxElement) as VOdxCategory;
			if (odxCategory != null)
				return CreateSdgCaptionView(odxCategory);

			// Null when the element belongs to neither a layer nor a category.
			return null;
		}

		/// <summary>
		/// Creation of an IdrefSdgCaptionView from VDiagLayer.
		/// </summary>
		/// <param name="diagLayer">root layer for IdrefSdgCaptionView</param>
		/// <returns>created IdrefSdgCaptionView</returns>
		public IdrefSdgCaptionView CreateSdgCaptionView(VDiagLayer diagLayer)
		{
			mIdrefSdgCaptionView = new IdrefSdgCaptionView(diagLayer);
			return mIdrefSdgCaptionView;
		}

		/// <summary>
		/// Creation of an IdrefSdgCaptionView from VOdxCategory.
		/// </summary>
		/// <param name="odxCategory">category for IdrefSdgCaptionView</param>
		/// <returns>created IdrefSdgCaptionView</returns>
		public IdrefSdgCaptionView CreateSdgCaptionView(VOdxCategory odxCategory)
		{
			mIdrefSdgCaptionView = new IdrefSdgCaptionView(odxCategory);
			return mIdrefSdgCaptionView;
		}

		/// <summary>
		/// Creation of an IdrefSdgCaptionView only from local SdgCaptions.
		/// </summary>
		/// <param name="odxElement">odx element to generate IdrefSdgCaptionView for (only local SdgCaptions are collected) </param>
		/// <returns>created IdrefSdgCaptionView</returns>
		public IdrefSdgCaptionView CreateSdgCaptionViewLocal(VOdxElement odxElement)
		{
			// Unlike the other overloads, only captions reachable from this element itself are
			// collected, without walking a data pool.
			mIdrefSdgCaptionView = new IdrefSdgCaptionView(odxElement);
			return mIdrefSdgCaptionView;
		}
	
	
		#endregion
	}
}
