/*
 * Defines the enums for association multiplicity, store-generated pattern, store set type,
 * function parameter semantics and mode, and inheritance layout. EnumMaps turns XML attribute text
 * into these enums and back. Parsing never throws: the string switches are case-sensitive, and any
 * other text, including null, falls to a fixed default member. Writing goes through the ToXml
 * overloads, and the two that return null on their default case tell the caller to drop the
 * attribute rather than write a value.
 */
using System;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// Association end multiplicity. The upper-case and lower-case members are aliases of equal value;
    /// the XML is written through EnumMaps, never through ToString().
    /// </summary>
    public enum MultiplicityTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(MultiplicityTypeEnum) is 0 and has no name; ToXml
        /// writes that value as "0..1", like ZeroOrOne.
        /// </summary>
        One = 1,
        ZeroOrOne = 2,
        Many = 3,
        /// <summary>
        /// A switch can't list both One and ONE, since they are the same constant, so EnumMaps only
        /// uses the mixed-case names.
        /// </summary>
        ONE = One,
        ZERO_OR_ONE = ZeroOrOne,
        many = Many,
        MANY = Many
    }

    /// <summary>
    /// annotation:StoreGeneratedPattern (CSDL) and StoreGeneratedPattern (SSDL). NONE is an alias of None.
    /// </summary>
    public enum StoreGeneratedPatternEnum
    {
        /// <summary>
        /// None is 0 and so is also the default value of a field of this type. ToXml writes it as
        /// null.
        /// </summary>
        None = 0,
        Identity = 1,
        Computed = 2,
        NONE = None
    }

    /// <summary>
    /// store:Type of an SSDL entity set: "Tables" or "Views".
    /// </summary>
    public enum StoreTypeEnum
    {
        Table = 0,
        View = 1
    }

    public enum ParameterTypeSemanticsEnum
    {
        /// <summary>
        /// AllowImplicitConversion is 0 and so is the default value; it is also what parsing falls
        /// back to and what ToXml writes for any value it does not name.
        /// </summary>
        AllowImplicitConversion = 0,
        AllowImplicitPromotion = 1,
        ExactMatchOnly = 2
    }

    public enum ParameterModeEnum
    {
        /// <summary>
        /// In is 0 and is also what ParseParameterMode returns for text it does not recognise.
        /// </summary>
        In = 0,
        Out = 1,
        InOut = 2
    }

    /// <summary>
    /// How an inheritance hierarchy is laid out in the database. The values match the order of the options
    /// dialog (index + 1); each value has two names, as the callers use both.
    /// </summary>
    public enum EDMXInheritanceStrategyEnum
    {
        /// <summary>
        /// Unknown is 0 and so is the default value; ToXml writes it as null.
        /// </summary>
        Unknown = 0,
        TablePerTypeWithCFK = 1,
        TablePerHierarchyUsingDiscriminatorColumn = 2,
        TablePerConcreteClass = 3,
        ModelFirstMinimal = 4,
        EDMX_INHERITANCE_STRATEGY_NONE = Unknown,
        EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES = TablePerTypeWithCFK,
        EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY = TablePerHierarchyUsingDiscriminatorColumn,
        EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES_NESTED = TablePerConcreteClass,
        EDMX_INHERITANCE_STRATEGY_MIXED = ModelFirstMinimal
    }

    /// <summary>
    /// The explicit maps between the enums and their XML text.
    /// </summary>
    internal static class EnumMaps
    {
        public static MultiplicityTypeEnum ParseMultiplicity(string value)
        {
            // The switch compares text exactly. "1" gives One and "*" gives Many. "0..1", null,
            // "one" or "0..*" all give ZeroOrOne.
            switch (value)
            {
                case "1":
                    return MultiplicityTypeEnum.One;
                case "*":
                    return MultiplicityTypeEnum.Many;
                default:
                    return MultiplicityTypeEnum.ZeroOrOne;
            }
        }

        public static string ToXml(MultiplicityTypeEnum value)
        {
            switch (value)
            {
                case MultiplicityTypeEnum.One:
                    return "1";
                case MultiplicityTypeEnum.Many:
                    return "*";
                // The default branch covers ZeroOrOne and any undefined number, such as 0 or 7, so
                // the result is never null.
                default:
                    return "0..1";
            }
        }

        public static StoreGeneratedPatternEnum ParseStoreGeneratedPattern(string value)
        {
            // "identity" in lower case is not matched and gives None. ToXml turns None into null,
            // so reading it and writing it back drops the attribute.
            switch (value)
            {
                case "Identity":
                    return StoreGeneratedPatternEnum.Identity;
                case "Computed":
                    return StoreGeneratedPatternEnum.Computed;
                default:
                    return StoreGeneratedPatternEnum.None;
            }
        }

        /// <summary>
        /// None gives null: the attribute is removed.
        /// </summary>
        public static string ToXml(StoreGeneratedPatternEnum value)
        {
            switch (value)
            {
                case StoreGeneratedPatternEnum.Identity:
                    return "Identity";
                case StoreGeneratedPatternEnum.Computed:
                    return "Computed";
                default:
                    return null;
            }
        }

        public static ParameterTypeSemanticsEnum ParseParameterTypeSemantics(string value)
        {
            switch (value)
            {
                case "ExactMatchOnly":
                    return ParameterTypeSemanticsEnum.ExactMatchOnly;
                case "AllowImplicitPromotion":
                    return ParameterTypeSemanticsEnum.AllowImplicitPromotion;
                default:
                    return ParameterTypeSemanticsEnum.AllowImplicitConversion;
            }
        }

        public static string ToXml(ParameterTypeSemanticsEnum value)
        {
            switch (value)
            {
                case ParameterTypeSemanticsEnum.ExactMatchOnly:
                    return "ExactMatchOnly";
                case ParameterTypeSemanticsEnum.AllowImplicitPromotion:
                    return "AllowImplicitPromotion";
                // AllowImplicitConversion and any undefined value both land here, so this overload
                // always writes text and never drops the attribute.
                default:
                    return "AllowImplicitConversion";
            }
        }

        public static ParameterModeEnum ParseParameterMode(string value)
        {
            switch (value)
            {
                case "Out":
                    return ParameterModeEnum.Out;
                case "InOut":
                    return ParameterModeEnum.InOut;
                // Only "Out" and "InOut" in exactly that case are matched. "inout" or null gives
                // In.
                default:
                    return ParameterModeEnum.In;
            }
        }

        public static EDMXInheritanceStrategyEnum ParseInheritanceStrategy(string value)
        {
            // The XML text differs from the member names. "TablePerType" gives TablePerTypeWithCFK
            // and "Mixed" gives ModelFirstMinimal. Passing a member name such as
            // "TablePerTypeWithCFK" gives Unknown.
            switch (value)
            {
                case "TablePerType":
                    return EDMXInheritanceStrategyEnum.TablePerTypeWithCFK;
                case "TablePerHierarchy":
                    return EDMXInheritanceStrategyEnum.TablePerHierarchyUsingDiscriminatorColumn;
                case "TablePerConcreteClass":
                    return EDMXInheritanceStrategyEnum.TablePerConcreteClass;
                case "Mixed":
                    return EDMXInheritanceStrategyEnum.ModelFirstMinimal;
                default:
                    return EDMXInheritanceStrategyEnum.Unknown;
            }
        }

        /// <summary>
        /// Unknown gives null: the attribute is removed.
        /// </summary>
        public static string ToXml(EDMXInheritanceStrategyEnum value)
        {
            switch (value)
            {
                case EDMXInheritanceStrategyEnum.TablePerTypeWithCFK:
                    return "TablePerType";
                case EDMXInheritanceStrategyEnum.TablePerHierarchyUsingDiscriminatorColumn:
                    return "TablePerHierarchy";
                case EDMXInheritanceStrategyEnum.TablePerConcreteClass:
                    return "TablePerConcreteClass";
                case EDMXInheritanceStrategyEnum.ModelFirstMinimal:
                    return "Mixed";
                // Each named strategy other than Unknown maps back to the text
                // ParseInheritanceStrategy reads, so those four values survive a round trip.
                default:
                    return null;
            }
        }
    }
}
