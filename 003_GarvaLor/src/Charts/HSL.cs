/*
 * Holds a color as hue, saturation and luminance, clamping every assignment through the
 * properties: hue into 0 to 360 and the other two into 0 to 1, so a saturation of 1.5 is stored as
 * 1. Equality compares the three stored doubles exactly, and Equals and GetHashCode follow the
 * same three fields.
 */
namespace Charts {
    public struct HSL {
        public static readonly HSL Empty;

        private double hue;
        private double saturation;
        private double luminance;

        /// <summary>
        /// A struct constructor must assign every field before it may call a property setter, hence
        /// the zeroing; the setters then clamp h, s and l.
        /// </summary>
        public HSL(double h, double s, double l) {
            this.hue = 0d;
            this.saturation = 0d;
            this.luminance = 0d;
            this.Hue = h;
            this.Saturation = s;
            this.Luminance = l;
        }
        public double Hue {
            get {
                return this.hue;
            }
            set {
                this.hue = value > 360 ? 360 : (value < 0 ? 0 : value);
            }
        }
        public double Saturation {
            get {
                return this.saturation;
            }
            set {
                this.saturation = value > 1 ? 1 : (value < 0 ? 0 : value);
            }
        }
        public double Luminance {
            get {
                return this.luminance;
            }
            set {
                this.luminance = value > 1 ? 1 : (value < 0 ? 0 : value);
            }
        }

        public static bool operator ==(HSL item1, HSL item2) {
            return item1.hue == item2.hue && item1.saturation == item2.saturation && item1.luminance == item2.luminance;
        }

        public static bool operator !=(HSL item1, HSL item2) {
            return item1.hue != item2.hue || item1.saturation != item2.saturation || item1.luminance != item2.luminance;
        }

        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            return this == (HSL)obj;
        }

        /// <summary>
        /// XOR of the three field hashes keeps values that compare equal with == hashing equally.
        /// </summary>
        public override int GetHashCode() {
            return hue.GetHashCode() ^ saturation.GetHashCode() ^ luminance.GetHashCode();
        }
    }
}
