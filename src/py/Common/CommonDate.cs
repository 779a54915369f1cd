namespace py.Common
{
    public partial class CommonDate
    {
        /// <summary>
        /// Empty constructor; creating an instance sets no state here.
        /// </summary>
        public CommonDate()
        {

        }
    }
}
