/*
 * Two container kinds, Array and Object, as a separate enum.
 */
namespace SimpleJSON {
    public enum JSONContainerType {
        Array,
        Object
    }
}
