/*
 * Stores string values by tag name and converts them on read. AddData sets or replaces a value,
 * and AddIntData adds to the current integer value. The getters return an empty string or zero for
 * a null or absent tag instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DraroNix
{
    public class LWDataPool
    {
        protected Dictionary<string, string> m_mapData;

        public LWDataPool()
        {
            m_mapData = new Dictionary<string, string>();
        }

        public void AddData( string strTagIn, string strDataIn )
        {
            m_mapData[strTagIn] = strDataIn;
        }

        public void AddIntData( string strTagIn, int intDataIn )
        {
            // An absent tag counts as 0, so AddIntData("Hits", 3) on an empty pool stores "3", and
            // a second call with 2 stores "5".
            string strNewData = "" + (GetDataAsInt( strTagIn ) + intDataIn);
            m_mapData[strTagIn] = strNewData;
        }

        public bool DoesDataExist( string strTagIn )
        {
            return m_mapData.ContainsKey( strTagIn );
        }

        public string GetDataAsString( string strTagIn )
        {
            if( strTagIn == null )
                return "";

            bool bExists = DoesDataExist( strTagIn );
            if( bExists == false )
            {
                return "";
            }

            return m_mapData[strTagIn];
        }

        public float GetDataAsFloat( string strTagIn )
        {
            if( strTagIn == null )
                return 0.0f;

            string strData;
            if( m_mapData.TryGetValue( strTagIn, out strData ) )
            {
                return Single.Parse( strData, CultureInfo.InvariantCulture );
            }

            return 0.0f;
        }

        public int GetDataAsInt( string strTagIn )
        {
            if( strTagIn == null )
                return 0;

            string strData;
            if( m_mapData.TryGetValue( strTagIn, out strData ) )
            {
                // Unlike the float getter, this conversion uses the current culture rather than
                // the invariant one.
                return Convert.ToInt32( strData );
            }

            return 0;
        }

    }   // end class LWDataPool

}   // end namespace DraroNix
