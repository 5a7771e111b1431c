namespace Wi { public enum Colours { w, y, b, g, r, d } }
