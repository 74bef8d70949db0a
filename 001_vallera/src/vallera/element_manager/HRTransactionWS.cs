using vallera.system;
using System;
using System.Collections.Generic;

namespace vallera.element_manager
{
    /// <summary>
    /// Collects the elements touched by a transaction so that they can be saved again on commit or
    /// rolled back through the element factory service. Each element is kept once, by its converted
    /// identifier.
    /// </summary>
    public class HRTransactionWS
    {
        double tid = 0;
        int status = 0;
        string user = null;
        [NonSerialized]
        List<string> hitElems = new List<string>();

        public HRTransactionWS() { }

        public HRTransactionWS(string u)
        {
            user = u;
            // The identifier is the current time as an OLE Automation date, so two transactions
            // created at the same clock tick get the same identifier.
            tid = DateTime.Now.ToOADate();
            status = HRTransactionStatus.open;
        }

        /**
         * Used to transform a string into a transaction object
         */
        public HRTransactionWS(string u, string t)
        {
            status = HRTransactionStatus.closed;
            user = u;
            if (t.EndsWith("_open")) status = HRTransactionStatus.open;
            tid = double.Parse(t.Split('_')[0]);
        }

        /**
         * Add the element defined by the given string to the current hit list
         */
        public void Add(string elem)
        {
            // Converts the identifier so that duplicates are compared in one form.
            elem = HRTools.GetINFromUI(elem);
            if (!hitElems.Contains(elem)) hitElems.Add(elem);
        }

        /**
         * Return a string of the transaction
         */
        public string Get()
        {
            // Produces the same form that the (user, string) constructor parses. The number is
            // formatted with the current culture, so parsing it on a machine with a different
            // decimal separator can fail.
            if (status == HRTransactionStatus.open)
                return "" + tid + "_open";
            if (status == HRTransactionStatus.closed)
                return "" + tid + "_closed";
            else
                throw new HRException("Unvalid transaction status","Unexpected error", false);
        }

        /**
         * Check if the given transaction is the same
         * i.e., has the same transaction id
         */
        public bool IsSameID(string tr)
        {
            // Compares doubles exactly, so both values must come from the same formatted string.
            if (double.Parse(tr.Split('_')[0]) == tid) return true;
            else return false;
        }

        /**
         * Returns true if closed, false otherwise
         */
        public bool IsClosed()
        {
            if (status == HRTransactionStatus.closed) return true;
            else return false;
        }

        /**
         * commit the given transaction
         */
        public void Commit()
        {
            // Marked closed before the saves, so a failing save leaves the transaction closed with
            // some elements not saved.
            status = HRTransactionStatus.closed;
            for (int i = 0; i < hitElems.Count; i++)
            {
                // Each element is reloaded from the service and saved again as it currently is.
                HRElementImpl e = new HRElementImpl(HRTools.GetHRElemFactoryWS().GetElementIN(hitElems[i]));
                HRTools.GetHRElemFactoryWS().SaveElementUI(user, e.GetUI(), e.SerialiseHRElementImpl(), null);
            }
        }

        /**
         * rollback the given transaction
         */
        public void Rollback()
        { 
            // The status is not changed, and Get() passes the transaction identifier along with
            // each rollback.
            for (int i = 0; i < hitElems.Count; i++)
            {
                HRElementImpl e = new HRElementImpl(HRTools.GetHRElemFactoryWS().GetElementIN(hitElems[i]));
                HRTools.GetHRElemFactoryWS().RollbackElementUI(user, e.GetUI(), null, Get());
            }
        }

        /**
         * Create an element with the given meta element name and add its instance to hit
         * list
         */
        public string CreateElement(string metaElementName, string user, string corp)
        {
            string ui = HRTools.GetHRElemFactoryWS().CreateElement(metaElementName, user, corp, null);
            Add(ui);
            return ui;
        }

        /// <summary>
        /// Saves at once with a null transaction argument, then records the element so that commit
        /// or rollback covers it.
        /// </summary>
        public void SaveElem(HRElementImpl elem, string user)
        {
            HRTools.GetHRElemFactoryWS().SaveElementUI(user, elem.GetUI(), elem.SerialiseHRElementImpl(), null);
            Add(elem.GetUI());
        }

        public string CreateLink1to1Element(string e1, string e2, string linkName, string user, string corp)
        {
            string ui = HRTools.GetHRElemFactoryWS().CreateLink1to1Element(e1, e2, linkName, user, corp, Get());
            Add(ui);
            return ui;
        }
    }
}
