/*
 * Returns a new random GUID in its default lowercase, hyphenated string form.
 */
using System;

namespace com.garnonex.util {
    public class IdGenerator {
        public static string createId() {
            return Guid.NewGuid().ToString();
        }
    }
}
