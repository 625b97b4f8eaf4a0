/*
 * Keeps a registry of TableCache objects keyed by their unique id, where registering an id that is
 * already present is refused. Loading a registered table asks the GUI manager for data scoped to
 * the current MGData and its parent (0 when there is none). It passes the second returned string
 * to the XML parser, has the table fill itself, then removes every other entry that shares its
 * common identifier. Loading an unregistered id does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace browserClient {
    class TableCacheManager {
        private Hashtable tables;
        private ClientManager clientManager;
        public TableCacheManager(ClientManager clientManager_) {
            this.tables = new Hashtable();
            this.clientManager = clientManager_;
        }

        /// <summary>
        /// Returns null for an unknown id, because the Hashtable indexer yields null for a missing
        /// key.
        /// </summary>
        protected internal TableCache getTableById(string tableUId) {
            return (TableCache)this.tables[tableUId];
        }

        protected internal Boolean tableExists(string tableUId) {
            Boolean returnValue = true;
            if (this.getTableById(tableUId) == null) {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the id is taken, so Add never throws on
        /// a duplicate key.
        /// </summary>
        protected internal Boolean insertTable(TableCache table) {
            Boolean returnValue = false;
            if (!tableExists(table.getTableUniqueId())) {
                this.tables.Add(table.getTableUniqueId(), table);
                returnValue = true;
            }
            return returnValue;
        }

        protected internal void loadTable(string tableUId) {
            int mgdId;
            int parentMgdId = 0;
            if (this.tableExists(tableUId)) {
                TableCache tc = (TableCache)this.tables[tableUId];
                mgdId = this.clientManager.getCurrMGData().getId();
                if (this.clientManager.getCurrMGData().getParentMGdata() != null) parentMgdId = this.clientManager.getCurrMGData().getParentMGdata().getId();
                string[] ret = this.clientManager.getGUIManager().getXMLIslandData(mgdId, parentMgdId, tableUId, false);
                this.clientManager.getXMLParser().loadTableCacheData(ret[1]);
                tc.fillData();
                //eliminate other caches from here.
                ArrayList keysToBeEliminated = new ArrayList();
                // Keys are collected during enumeration and removed afterwards, since removing
                // from a Hashtable mid-enumeration makes the enumerator throw.
                IDictionaryEnumerator enumerator = this.tables.GetEnumerator();
                while (enumerator.MoveNext()) {
                    string tcCommonId = ((TableCache)enumerator.Value).getTableCommonIdentifier();
                    // The unique-id check spares the loaded table; with A and B both sharing
                    // common id X, loading A removes only B.
                    if (tcCommonId.Equals(tc.getTableCommonIdentifier()) && ((TableCache)enumerator.Value).getTableUniqueId() != tableUId) {
                        keysToBeEliminated.Add(((TableCache)enumerator.Value).getTableUniqueId());
                    }
                }
                for (int i = 0; i < keysToBeEliminated.Count; i++) {
                    this.tables.Remove(keysToBeEliminated[i]);
                }
            }
        }
    }
}
