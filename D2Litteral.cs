/*
 * Holds one literal's fields and orders literals only by their order value, so default sorting
 * arranges them ascending.
 */
namespace D2_Conversion
{
    public class D2Litteral : System.IComparable<D2Litteral>
    {
        public string ID;
        public string name;
        public string definition;
        public bool generate;
        public int order;
        public bool kernelModel;
        public string origin;
        public string originalCode;

        public int CompareTo(D2Litteral other)
        {
            // Equal order values compare as equal whatever the name or ID, and a null other
            // throws.
            return this.order.CompareTo(other.order);
        }
    }
    // End of the class
}
// End of the namespace.
