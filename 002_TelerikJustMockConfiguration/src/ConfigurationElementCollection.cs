using System.Configuration;

namespace Telerik.JustMock.Configuration {
	public class ConfigurationElementCollection<TElement> : ConfigurationElementCollection where TElement : ConfigurationElement, IKeyedElement, new() {
		public ConfigurationElementCollection() {
			
		}

		public override ConfigurationElementCollectionType CollectionType {
			get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
		}

		protected override ConfigurationElement CreateNewElement() {
			return new TElement();
		}

		protected override object GetElementKey(ConfigurationElement element) {
			var el = (TElement)element;
			return el.Key;
		}

		public TElement this[int index] {
			get {
				return (TElement)this.BaseGet(index);
			}
			set {
				if (this.BaseGet(index) != null) {
					this.BaseRemoveAt(index);
				}
				this.BaseAdd(index, value);
			}
		}

		public TElement this[string name] {
			get {
				return (TElement)this.BaseGet(name);
			}
		}

		public int IndexOf(TElement element) {
			return this.BaseIndexOf(element);
		}

		public void Add(TElement element) {
			this.BaseAdd(element);
		}

		protected override void BaseAdd(ConfigurationElement element) {
			this.BaseAdd(element, false);
		}

		public void Remove(TElement element) {
			if (this.BaseIndexOf(element) >= 0) {
				this.BaseRemove(element.Key);
			}
		}

		public void RemoveAt(int index) {
			this.BaseRemoveAt(index);
		}

		public void Remove(string name) {
			this.BaseRemove(name);
		}

		public void Clear() {
			this.BaseClear();
		}
	}
}
