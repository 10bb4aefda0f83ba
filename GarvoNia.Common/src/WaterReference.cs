/*
 * Wraps one of three water reference temperatures, stored as an enum whose values are single bits
 * 1, 2 and 4. It converts between that enum, its byte module value and a display string. Equality
 * and hashing depend only on the stored temperature.
 */
using System;

namespace GarvoNia.Common
{
//This class is used to hold the various temperatures the water reference sensors can be.
    public class WaterReference
    {
        private Temperature _temperature;

        public WaterReference(byte moduleValue)
        {
            // The cast does not validate. A byte such as 0 or 3 is stored as is, ModuleValue
            // returns it unchanged and ToString returns an empty string.
            _temperature = (Temperature)moduleValue;
        }

        public enum Temperature { _68F = 0x1, _60F = 0x2, _4C = 0x4 };

        public WaterReference(Temperature temp)
        {
            _temperature = temp;
        }

        //get the number always
        public Temperature Value
        {
            get
            {
                return (_temperature);
            }
        }

        //get the number always
        public byte ModuleValue
        {
            get
            {
                // For example, _60F yields 2, and new WaterReference(2) gives back _60F.
                return (byte)_temperature;
            }
        }


        public override string ToString()
        {
            String result = string.Empty;

            switch (_temperature)
            {
                case Temperature._4C:
                    {                        
                        result = "4°C (39.2°F)";
                        break;
                    }
                case Temperature._60F:
                    {
                        result = "15.6°C (60°F)";
                        break;
                    }
                case Temperature._68F:
                    {
                        result = "20°C (68°F)";
                        break;
                    }
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            // The exact type check means an instance of a derived class never equals a
            // WaterReference, even with the same temperature.
            return obj != null && obj.GetType() == typeof(WaterReference) && ((WaterReference)obj)._temperature == _temperature;
        }

        public override int GetHashCode()
        {
            // This is consistent with Equals because both use only _temperature.
            return _temperature.GetHashCode();
        }
    }


}
