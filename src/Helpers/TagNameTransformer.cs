using static Eclipse_Developer.Map.HaloMap;

namespace Eclipse_Developer.Helpers
{
    public abstract class TagNameTransformer
    {
        /// <summary>
        /// Transforms a given index item into just its name.
        /// </summary>
        /// <param name="Meta">The Index Item that holds the name to be transformed.</param>
        /// <returns>
        /// Returns a string that represents the name of the index item transformed.
        /// </returns>
        public static string ObtainShortName(IndexItem Meta)
        {
            // Keeps only the text after the last backslash; a name with no backslash is returned
            // whole, and a trailing backslash gives an empty string.
            string[] Name = Meta.Name.Split('\\');
            return Name[Name.Length - 1];
        }

        /// <summary>
        /// Transforms a given index item into just its name and class.
        /// </summary>
        /// <param name="Meta">The Index Item that holds the name to be transformed.</param>
        /// <returns>
        /// Returns a string that represents the name with the class of the index item transformed.
        /// </returns>
        public static string ObtainShortNameAndClass(IndexItem Meta)
        {
            // Joins the short name and the class with a dot, so a name ending in "warthog" with
            // class "vehi" gives "warthog.vehi".
            return ObtainShortName(Meta) + "." + Meta.Class;
        }
    }
}
