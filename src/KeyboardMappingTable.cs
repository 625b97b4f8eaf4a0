/*
 * Builds and searches the keyboard map, a list of key items each tied to an action code, read from
 * the XML held by the client manager's parser. fillData pulls tags from that parser until the
 * closing map tag or an unknown tag, so the parser must already be positioned at the map when it
 * is called.
 */
using System;
using System.Collections;

namespace browserClient
{
    internal class KeyboardMappingTable
    {
        ArrayList kbdMap;
        ClientManager clientManager;
        XMLparser xmlParser;

        protected internal KeyboardMappingTable(ClientManager clientManager_)
        {
            clientManager = clientManager_;
            xmlParser = clientManager.getXMLParser();
            kbdMap = new ArrayList();
        } //end KeyboardMappingTable

        protected internal virtual void fillData()
        {
            while (initInnerObjects(xmlParser.getNextTag()))
                ;
        }

        private bool initInnerObjects(String foundTagName)
        {
            // A null tag ends reading; a KBDITM tag adds a new item filled by its own fillData;
            // the opening map tag only moves the index to one past its next TAG_CLOSE; the closing
            // map tag moves past itself and stops; any other tag is logged and also stops.
            if (foundTagName == null)
            {
                return false;
            }
            else if (foundTagName.Equals(ConstInterface.MG_TAG_KBDITM))
            {
                KeyboardItem kbdItm = new KeyboardItem(clientManager);
                kbdItm.fillData();
                kbdMap.Add(kbdItm);
            }
            else if (foundTagName.Equals(ConstInterface.MG_TAG_KBDMAP))
                xmlParser.setCurrIndex(xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, xmlParser.getCurrIndex()) + 1);
            else if (foundTagName.Equals("/" + ConstInterface.MG_TAG_KBDMAP))
            {
                xmlParser.setCurrIndex2EndOfTag();
                return false;
            }
            else
            {
                clientManager.writeErrorToLog("There is no such tag in KeyboardMappingTable.initInnerObjects(): " + foundTagName);
                return false;
            }
            return true;
        }

        protected internal virtual int getAction(KeyboardItem chkItm)
        {
            // Linear search in XML order; the first equal item wins, and -1 means no mapping.
            for (int i = 0; i < kbdMap.Count; i++)
            {
                KeyboardItem kbdItm = (KeyboardItem)kbdMap[i];
                if (kbdItm.equals(chkItm))
                {
                    return kbdItm.getAction();
                }
            }
            return -1;
        }

        protected internal virtual KeyboardItem getKbdItm(int actionCode)
        {
            // Reverse lookup; if several keys share actionCode, the earliest is returned,
            // otherwise null.
            for (int i = 0; i < kbdMap.Count; i++)
            {
                KeyboardItem kbdItm = (KeyboardItem)kbdMap[i];
                if (kbdItm.getAction() == actionCode)
                {
                    return kbdItm;
                }
            }
            return null;
        }
    } //end KeyboardMappingTable
}
