/*
 * Mirrors an Office document's custom XML parts as a list of CustomXmlPart wrappers and reports
 * changes through INotifyCollectionChanged. The constructor fills the list from the Office
 * collection, then subscribes to its add, delete and load events, and those handlers keep the list
 * in step from then on. Add goes through Office and then looks up the wrapper that the add handler
 * appended. Enumeration hides built-in parts unless the owner's ShowBuiltInXmlParts is set.
 */
namespace JalneTro.AddIn.Shared.Binding
{
    using JalneTro.Core.Helper;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using NetOffice.OfficeApi;
    public class CustomXmlPartCollection:IEnumerable<CustomXmlPart>,INotifyCollectionChanged
    {
        private NetOffice.OfficeApi.CustomXMLParts _officeXmlParts;
        private List<CustomXmlPart> _xmlParts;
        /// <summary>
        /// Read only for its ShowBuiltInXmlParts setting during enumeration.
        /// </summary>
        private OfficeBase _owner;

        public CustomXmlPartCollection(OfficeBase owner, CustomXMLParts officeFileXmlParts)
        {
            _owner = owner;
            this._officeXmlParts = officeFileXmlParts;
            this.Recreate();
        }
        private void Recreate()
        {
            this._xmlParts = new List<CustomXmlPart>();
            // The Office collection is 1-based, so the loop runs from Count down to 1; with three
            // parts the list holds parts 3, 2, 1. Inside the constructor no listener can be
            // attached yet, so these Add notifications reach no one.
            for (int i = this._officeXmlParts.Count; i > 0; i--)
            {
                this.AddXmlPart(this._officeXmlParts[i]);
            }
            this._officeXmlParts.PartAfterLoadEvent += this.WordXmlParts_PartAfterLoad;
            this._officeXmlParts.PartAfterAddEvent += this.WordXmlParts_PartAfterAdd;
            this._officeXmlParts.PartBeforeDeleteEvent += this.WordXmlParts_PartBeforeDelete;
        }

        public IEnumerator<CustomXmlPart> GetEnumerator()
        {
            // Results go into a new list, so handlers that add or remove parts during a foreach
            // leave the enumerator valid. Walking backwards returns the parts loaded at
            // construction in Office order again.
            List<CustomXmlPart> list = new List<CustomXmlPart>();
            for (int i = this._xmlParts.Count - 1; i >= 0; i--)
            {
                CustomXmlPart item = this._xmlParts[i];
                if (item.OfficeCustomXmlPart.BuiltIn == false || _owner.ShowBuiltInXmlParts)
                {
                    list.Add(item);
                }
            }
            return list.GetEnumerator();
        }

        public CustomXmlPart Add(string xml)
        {
            CustomXMLPart part = _officeXmlParts.Add(xml);
            CustomXmlPart xmlPart = null;
            // The wrapper is found only if the PartAfterAdd handler has already appended it for
            // this part; otherwise null is returned.
            foreach (CustomXmlPart customXmlPart in _xmlParts)
            {
                if (ComObjectHelper.AreEqual(customXmlPart.OfficeCustomXmlPart, part))
                {
                    xmlPart = customXmlPart;
                    break;
                }
            }
            return xmlPart;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<CustomXmlPart>)this).GetEnumerator();
        }
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a null invocation.
            var handler = CollectionChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void AddXmlPart(NetOffice.OfficeApi.CustomXMLPart wordXmlPart)
        {
            this._xmlParts.Add(new CustomXmlPart(wordXmlPart));
            // The changed item reported is the Office part, not the new wrapper.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, wordXmlPart));
        }
        private void RemovePart(NetOffice.OfficeApi.CustomXMLPart wordXmlPart)
        {
            CustomXmlPart xmlPart = null;
            foreach (CustomXmlPart customXmlPart in this._xmlParts)
            {
                // Matches on object identity, so only the wrapper of the deleted part is removed,
                // even when several parts share a namespace.
                if (ComObjectHelper.AreEqual(customXmlPart.OfficeCustomXmlPart, wordXmlPart))
                {
                    xmlPart = customXmlPart;
                    break;
                }
            }

            // A part with no wrapper is ignored and raises no notification.
            if (xmlPart != null)
            {
                _xmlParts.Remove(xmlPart);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, xmlPart));
            }
        }
        private void WordXmlParts_PartAfterAdd(NetOffice.OfficeApi.CustomXMLPart wordXmlPart)
        {
            this.AddXmlPart(wordXmlPart);
        }
        private void WordXmlParts_PartBeforeDelete(NetOffice.OfficeApi.CustomXMLPart wordXmlPart)
        {
            this.RemovePart(wordXmlPart);
        }
        private void WordXmlParts_PartAfterLoad(NetOffice.OfficeApi.CustomXMLPart wordXmlPart)
        {
            // The list is left unchanged; Reset only tells listeners to enumerate again.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
