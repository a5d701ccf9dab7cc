/*
 * Growable list of T backed by an array. It starts with room for 20 items and grows by 5 whenever
 * an insert would overflow it. Items stay packed from index 0 to Count()-1, and Insert and Remove
 * shift the later items to keep them that way.
 */
using System;

namespace AppMarket
{
    public class Array<T>
    {
        private const int m_nAdd = 20;
        private T[] m_array = new T[m_nAdd];
        private int m_nCount = 0;
        private int m_nMaxCount = m_nAdd;

        public Array()
        {
        }

        public int Count()
        {
            return m_nCount;
        }

        public void Insert(T t, int nIndex)
        {
            // Growth copies the existing items into the larger array before any shifting happens.
            if (m_nCount+1 > m_nMaxCount)
            {
                m_nMaxCount += 5;
                T[] tmpArray = new T[m_nMaxCount];
                for (int nIndex2 = 0; nIndex2 < m_nCount; nIndex2++)
                {
                    tmpArray[nIndex2] = m_array[nIndex2];
                }
                m_array = tmpArray;
            }
            // An index of -1 appends at the end.
            if (nIndex == -1)
            {
                nIndex = m_nCount;
            }
            int nPos = m_nCount;
            // E.g. with [a,b,c], Insert(x,1) moves c to slot 3 and b to slot 2, leaving [a,x,b,c].
            for (; nPos > nIndex; nPos--)
            {
                m_array[nPos] = m_array[nPos - 1];
            }
            m_array[nPos] = t;
            m_nCount++;
        }

        /// <summary>
        /// Removes only the first item equal to t, compared with the stored item's Equals; if
        /// nothing matches, the list is unchanged.
        /// </summary>
        public void RemoveAt(T t)
        {
            for (int nIndex = 0; nIndex < m_nCount; nIndex++)
            {
                if (m_array[nIndex].Equals(t))
                {
                    Remove(nIndex);
                    return ;
                }
            }
        }
        public void Remove(int nIndex)
        {
            if (nIndex < 0 || nIndex >= m_nCount)
            {
                throw new Exception("Remove Index " + nIndex); 
            }
            // Shifts later items left over the removed slot, after which Count() is one lower.
            for (int nIndex2 = nIndex; nIndex2 < m_nCount - 1; nIndex2++)
            {
                m_array[nIndex2] = m_array[nIndex2 + 1];
            }
            m_nCount--;
        }

        public T GetAt(int nIndex)
        {
            if (nIndex < 0 || nIndex >= m_nCount)
            {
                throw new Exception("Remove Index "+nIndex); 
            }

            return m_array[nIndex];
        }

    }
}
