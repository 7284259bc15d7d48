/*
 * Keeps three lists of dropoff entries (normal, effective and exceptional), each paired with its
 * own cursor index, plus a selected index and an origin code that stand apart. Every Location and
 * LocationName getter and setter acts on the entry at the matching cursor. Callers therefore size
 * a list with its Ensure…Count method, move the cursor with Set…Index, and only then read or write
 * that entry. The index setters check against the current list size. Ensure…Count appends new tc
 * entries to reach the target or hands the target to E when the list is longer.
 */
using System;

namespace ShippingRates
{
    internal sealed class DropoffSchedule : ICloneable
    {
        /// <summary>
        /// Unlike the three list cursors, selectedIndex is stored through SetSelectedIndex without
        /// any range check.
        /// </summary>
        private int selectedIndex;
        private int normalIndex;
        private int exceptionalIndex;
        private int effectiveIndex;
        private TextBuffer originCode = new TextBuffer();
        private ItemList normalDropoffs = new ItemList();
        private ItemList effectiveDropoffs = new ItemList();
        private ItemList exceptionalDropoffs = new ItemList();

        public DropoffSchedule()
        {
            selectedIndex = 0;
            normalIndex = 0;
            effectiveIndex = 0;
            exceptionalIndex = 0;
        }

        public int GetSelectedIndex()
        {
            return selectedIndex;
        }

        public string GetOriginCode()
        {
            return originCode.k();
        }

        public int GetNormalCount()
        {
            return normalDropoffs.r();
        }

        public int GetNormalIndex()
        {
            return normalIndex;
        }

        public int GetEffectiveCount()
        {
            return effectiveDropoffs.r();
        }

        public int GetEffectiveIndex()
        {
            return effectiveIndex;
        }

        public int GetExceptionalCount()
        {
            return exceptionalDropoffs.r();
        }

        public int GetExceptionalIndex()
        {
            return exceptionalIndex;
        }

        /// <summary>
        /// Reads the entry at normalIndex, so the result depends on the last SetNormalIndex call.
        /// The effective and exceptional getters and setters below follow the same pattern, each
        /// with its own cursor.
        /// </summary>
        public string GetNormalLocation()
        {
            return ((tc)normalDropoffs.C(normalIndex)).s();
        }

        public string GetNormalLocationName()
        {
            return ((tc)normalDropoffs.C(normalIndex)).B();
        }

        public string GetEffectiveLocation()
        {
            return ((tc)effectiveDropoffs.C(effectiveIndex)).s();
        }

        public string GetEffectiveLocationName()
        {
            return ((tc)effectiveDropoffs.C(effectiveIndex)).B();
        }

        public string GetExceptionalLocation()
        {
            return ((tc)exceptionalDropoffs.C(exceptionalIndex)).s();
        }

        public string GetExceptionalLocationName()
        {
            return ((tc)exceptionalDropoffs.C(exceptionalIndex)).B();
        }

        public void SetSelectedIndex(int value)
        {
            selectedIndex = value;
        }

        public void SetOriginCode(string value)
        {
            originCode.V(value);
        }

        public void SetNormalLocation(string value)
        {
            ((tc)normalDropoffs.C(normalIndex)).P(value);
        }

        public void SetNormalLocationName(string value)
        {
            ((tc)normalDropoffs.C(normalIndex)).a(value);
        }

        public void SetEffectiveLocation(string value)
        {
            ((tc)effectiveDropoffs.C(effectiveIndex)).P(value);
        }

        public void SetEffectiveLocationName(string value)
        {
            ((tc)effectiveDropoffs.C(effectiveIndex)).a(value);
        }

        public void SetExceptionalLocation(string value)
        {
            ((tc)exceptionalDropoffs.C(exceptionalIndex)).P(value);
        }

        public void SetExceptionalLocationName(string value)
        {
            ((tc)exceptionalDropoffs.C(exceptionalIndex)).a(value);
        }

        /// <summary>
        /// Index 0 is always accepted, even for an empty list; any other value must be below the
        /// list count. Example: with 3 entries, 0, 1 and 2 pass, while 3 or -1 throws
        /// EngineException 432 and leaves normalIndex unchanged. With 0 entries, only 0 passes.
        /// </summary>
        public void SetNormalIndex(int value)
        {
            if (value < 0 || (value >= normalDropoffs.r() && value != 0))
            {
                throw new EngineException(432, "No NormalLatestDropoff exists for the specified index.");
            }
            normalIndex = value;
        }

        public void SetExceptionalIndex(int value)
        {
            if (value < 0 || (value >= exceptionalDropoffs.r() && value != 0))
            {
                throw new EngineException(432, "No ExceptionalLatestDropoff exists for the specified index.");
            }
            exceptionalIndex = value;
        }

        public void SetEffectiveIndex(int value)
        {
            if (value < 0 || (value >= effectiveDropoffs.r() && value != 0))
            {
                throw new EngineException(432, "No EffectiveLatestDropoff exists for the specified index.");
            }
            effectiveIndex = value;
        }

        /// <summary>
        /// Example: with 2 entries and count 5, the loop runs for i = 5, 4 and 3 and appends three
        /// new tc entries. A count equal to the current size changes nothing, and count 1 calls
        /// E(1). normalIndex is left as it was in every case.
        /// </summary>
        public void EnsureNormalCount(int count)
        {
            int current = normalDropoffs.r();
            if (current > count)
            {
                normalDropoffs.E(count);
            }
            else
            {
                for (int i = count; i > current; i--)
                {
                    normalDropoffs.Add(new tc());
                }
            }
        }

        public void EnsureExceptionalCount(int count)
        {
            int current = exceptionalDropoffs.r();
            if (current > count)
            {
                exceptionalDropoffs.E(count);
            }
            else
            {
                for (int i = count; i > current; i--)
                {
                    exceptionalDropoffs.Add(new tc());
                }
            }
        }

        public void EnsureEffectiveCount(int count)
        {
            int current = effectiveDropoffs.r();
            if (current > count)
            {
                effectiveDropoffs.E(count);
            }
            else
            {
                for (int i = count; i > current; i--)
                {
                    effectiveDropoffs.Add(new tc());
                }
            }
        }

        /// <summary>
        /// Returns 0 for equal strings and -1 otherwise, never a positive value, so it works only
        /// as an equality test. A null first argument throws NullReferenceException from the Equals
        /// call.
        /// </summary>
        public int CompareCodes(string first, string second)
        {
            return first.Equals(second) ? 0 : -1;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
