/*
 * Lazily loads one value through an IZedLoader: the loader constructor starts PENDING, and the
 * first GetValue or Original read calls Load, which stores the result as both value and original
 * and marks the holder LOADED. ForceReload makes the next read load again, and ResetOriginal
 * copies the current value into original.
 */
namespace ZedData {
	
	using System;

	[Serializable]
	public class ZedDataPlaceHolder<T> where T : IZedDataObject {
		
		protected LoadStatus loadStatus = LoadStatus.PENDING;
		private IZedDataObject parent;
		private IZedLoader<T> loader;
		private T value;
		private T original;

		/// <summary>
		/// Starts LOADED with no loader, so reads return default(T) without calling Load.
		/// </summary>
		public ZedDataPlaceHolder() {
			loadStatus = LoadStatus.LOADED;
		}

		public ZedDataPlaceHolder(IZedLoader<T> loader, IZedDataObject parent) {
			loadStatus = LoadStatus.PENDING;
			this.loader = loader;
			this.parent = parent;
		}

		public void ForceReload() {
			loadStatus = LoadStatus.PENDING;
		}

		private void Load() {
			value = loader.Load();
			original = value;
			loadStatus = LoadStatus.LOADED;
		}

		public virtual T GetValue() {
			if (loadStatus != LoadStatus.LOADED) {
				Load();
			}
			return value;
		}
		
		public void ResetOriginal() {
			original = value;
		}

		//properties
		public IZedDataObject Parent {
			get { return parent; }
		}

		public T Original {
			get {
				if (loadStatus != LoadStatus.LOADED) {
					Load();
				}
				return original;
			}
		}

		public IZedLoader<T> Loader {
			get { return loader; }
			set { loader = value; }
		}
	}
}
