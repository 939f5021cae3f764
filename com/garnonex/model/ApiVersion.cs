/*
 * Defines a closed set of API version values, each a major, minor and micro number, with CURRENT
 * pointing at the 4.1.0 entry; the private constructor means no other instances can be created
 * outside this class.
 */
using System;

namespace com.garnonex.model {
    /**
     * Supported DALRINOR API versions
     * Current is: 4.1.0
     *
     */
    public class ApiVersion {
        public static ApiVersion V350 = new ApiVersion(3, 5, 0);
        public static ApiVersion V354 = new ApiVersion(3, 5, 4);
        public static ApiVersion V355 = new ApiVersion(3, 5, 5);
        public static ApiVersion V400 = new ApiVersion(4, 0, 0);
        public static ApiVersion V410 = new ApiVersion(4, 1, 0);

        public static ApiVersion CURRENT = V410;

        private int major;
        private int minor;
        private int micro;

        private ApiVersion(int major, int minor, int micro) {
            this.major = major;
            this.minor = minor;
            this.micro = micro;
        }

        public int getMajor() {
            return major;
        }

        public int getMinor() {
            return minor;
        }

        public int getMicro() {
            return micro;
        }

        /// <summary>
        /// Joins the three parts with dots, so V354 prints as 3.5.4 and CURRENT as 4.1.0.
        /// </summary>
        public override String ToString() {
            return "" + major + "." + minor + "." + micro;
        }
    }
}
