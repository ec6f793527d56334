using System;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// How an enum is shown in a GraphQL schema.
    /// </summary>
    public enum GraphQLType
    {
        /// <summary>
        /// As a plain value (e.g. a [Flags] combination), not as a list of names.
        /// </summary>
        Scalar
    }

    /// <summary>
    /// Marks an enum with the <see cref="GraphQLType"/> it takes in a GraphQL schema. Has no effect
    /// at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class GraphQLEnumAttribute : Attribute
    {
        public GraphQLEnumAttribute(GraphQLType type)
        {
        }
    }
}
