using System;
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	/// <summary>
	/// Collects SDG captions keyed by their ID, filled by traversing a layer (with its ID-ref data
	/// pool), a category, or a single element.
	/// </summary>
	[Serializable]
	public class IdrefSdgCaptionView : VOdxElementTraverser
	{
		readonly Dictionary<string, VSdgCaption> mCollection; //!< Collection



		readonly VOdxCategory mCategory;
		readonly VDiagLayer mLayer;

		/// <summary>
		/// Constructor from diag layer reference.
		/// </summary>
		/// <param name="layer">diag layer to gnerate IdrefSdgCaptionView</param>
		public IdrefSdgCaptionView(VDiagLayer layer)
		{
			mCategory = null;
			mCollection = new Dictionary<string, VSdgCaption>();

			OpBuildIdrefDiagLayerDataPoolView opDataPoolView = new OpBuildIdrefDiagLayerDataPoolView();
			IdrefDiagLayerDataPoolView idrefView = opDataPoolView.CreateIdrefDiagLayerDataPoolView(layer);
			foreach (KeyValuePair<string, VDiagLayer> kvpIt in idrefView)
			{
				// The field ends up holding the last layer of the data pool; each layer is
				// traversed in turn, so captions from all of them are collected.
				mLayer = kvpIt.Value;
				DispatchOdxElement(mLayer);
			}
		}

		/// <summary>
		/// Constructor from category reference.
		/// </summary>
		/// <param name="category">odx category to gnerate IdrefSdgCaptionView</param>
		public IdrefSdgCaptionView(VOdxCategory category)
		{
			mLayer = null;
			mCategory = category;
			mCollection = new Dictionary<string, VSdgCaption>();
			DispatchOdxElement(mCategory);
		}

		/// <summary>
		/// Constructor from odx element reference (only local sdgs).
		/// </summary>
		/// <param name="element">odx element to gnerate IdrefSdgCaptionView</param>
		public IdrefSdgCaptionView(VOdxElement element)
		{
			mLayer = null;
			mCategory = null;
			mCollection = new Dictionary<string, VSdgCaption>();
			DispatchOdxElement(element);
		}

		/// <summary>
		/// Traversal hook: every caption met during dispatch lands in the collection through Add.
		/// </summary>
		protected override void PreProcessSdgCaption(VSdgCaption item)
		{
			Add(item);
		}

		/// <summary>
		/// Adds VSdgCaption to the collection.
		/// </summary>
		/// <param name="elementToAdd">VSdgCaption to add if not already in collection</param>
		public void Add(VSdgCaption elementToAdd)
		{
			// Captions without an ID are skipped; on a duplicate ID the first caption seen is
			// kept, so layer order in the data pool decides which one wins.
			string key = elementToAdd.GetId(); // use IDREF for local view
			if (key != null && !mCollection.ContainsKey(key))
			{
				mCollection.Add(key, elementToAdd);
			}
		}

		/// <summary>
		/// Removes VSdgCaption from the collection.
		/// </summary>
		/// <param name="elementToRemove">VSdgCaption to remove from collection</param>
		public void Remove(VSdgCaption elementToRemove)
		{
			string key = elementToRemove.GetId(); // use IDREF for local view
			if (key != null)
			{
				// Removal is by ID, so any caption sharing that ID is removed, not only this
				// instance.
				mCollection.Remove(key);
			}
		}

		/// <summary>
		/// Gets the count of the collection.
		/// </summary>
		/// <returns>number of VSdgCaption in collection</returns>
		public int Count()
		{
			return mCollection.Count;
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			mCollection.Clear();
		}

		/// <summary>
		/// Find element with specified <paramref name="iId"/> in collection.
		/// </summary>
		/// <param name="iId">ID to find in collection</param>
		/// <returns>VSdgCaption with specified ID or null if not found</returns>
		public VSdgCaption Find(string iId)
		{
			// Returns null for a null or unknown ID instead of throwing.
			if (iId != null && mCollection.ContainsKey(iId))
				return mCollection[iId];

			return null;
		}

		/// <summary>
		/// Provides an enumerator to iterate over stored items.
		/// </summary>
		/// <returns>enumerator for collection</returns>
		public IEnumerator<KeyValuePair<string, VSdgCaption>> GetEnumerator()
		{
			return mCollection.GetEnumerator();
		}



	}
}
