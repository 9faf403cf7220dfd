/*
 * Holds a caption and a list of twelve numeric values. Init zeroes an existing list in place,
 * keeping its length, or else creates one with twelve zeros.
 */
using System.Collections;

namespace MidaLia
{
    internal class CSeries
    {
        public string sCaption;
        public ArrayList dSeries;

        public void Init()
        {
            if (dSeries != null)
            {
                for (int idx = 0; idx < dSeries.Count; idx++)
                    dSeries[idx] = 0;
                return;
            }

            dSeries = new ArrayList();
            for (int idx = 0; idx < 12; idx++)
                dSeries.Add(0);
        }
    }
}
