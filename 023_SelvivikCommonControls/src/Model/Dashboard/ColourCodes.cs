/*
 * Supplies one lazily created shared instance and, on each call, a dictionary that maps each
 * listed status to a colour string; several statuses share a colour, so a colour alone doesn't
 * tell them apart.
 */
using System;
using System.Collections.Generic;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Dashboard
{
    public class ColourCodes
    {
        private static ColourCodes instance;
        private static object sysobj = new object();

        public static ColourCodes Instance
        {
            get
            {
                // Checked again inside the lock so that two threads which both saw null create
                // only one instance.
                if (instance == null)
                {
                    lock (sysobj)
                    {
                        if (instance == null)
                        {
                            instance = new ColourCodes();
                        }
                    }
                }
                return instance;
            }
        }


        /// <summary>
        /// Builds a new dictionary on every call, so a caller that changes it doesn't affect other
        /// callers.
        /// </summary>
        public Dictionary<EStatus, string> GetColourCodes()
        {
            Dictionary<EStatus, string> statusColorDict = new Dictionary<EStatus, string>();
            // If an Add throws, for example on a repeated key, the catch swallows it and the
            // entries added before that point are returned.
            try
            {
                statusColorDict.Add(EStatus.Pass, "#FF25A0DA"); //blue
                statusColorDict.Add(EStatus.Success, "#FF25A0DA");//same as pass
                statusColorDict.Add(EStatus.Warning, "#FF8EBC00");//green
                statusColorDict.Add(EStatus.Fail, "#FF8EBC00");// same as warning
                statusColorDict.Add(EStatus.Error, "#FFEB7A2A");//orange
                statusColorDict.Add(EStatus.Stopped, "#FFEB7A2A");//same as error
                statusColorDict.Add(EStatus.Running, "#FFD8E404");// Yellow color
                statusColorDict.Add(EStatus.None, "#FF309B46"); // Green color
                statusColorDict.Add(EStatus.TimedOut, "#FF16ABA9");
            }
            catch (Exception e)
            {
            }
            return statusColorDict;

        }

    }
}
