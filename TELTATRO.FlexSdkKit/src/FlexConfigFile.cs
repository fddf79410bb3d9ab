/*
 * Holds mxmlc options in an in-memory XML document rooted at flex-config and writes it out when
 * SaveTo is called. Each typed property maps to one fixed element path: setters turn the value
 * into text and pass it to SetProperty, which builds the path, and getters read it back through
 * TryGetProperty and convert the text to bool or int where the property needs it. The explicit
 * IPropertyHolder methods give generic callers the same two operations for any path, after a
 * leading "prop" segment is checked and stripped. Every path starts at the root element that the
 * constructor creates, so that element must exist before any property is touched.
 */
using System;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.FlexSdkKit
{
    /// <summary>
    /// Encapsulates an XML 'flex-config' file, which can be passed to mxmlc to specifying options
    /// </summary>
    public class FlexConfigFile : IPropertyHolder
    {
        #region Private members

        /// <summary>
        /// Backing XML; its root element is always flex-config, and every property below reads or
        /// writes an element path beneath it.
        /// </summary>
        private readonly XmlDocument mDocument;

        /// <summary>
        /// Every lookup and every creation of a path starts from this element, so property paths
        /// are written relative to flex-config and never name it themselves.
        /// </summary>
        private XmlNode Root
        {
            // DocumentElement is the top-level element parsed from the markup set in the
            // constructor.
            get { return mDocument.DocumentElement; }
        }

        #endregion

        /// <summary>
        /// A string round trip: setting null writes an empty element, so a later read returns ""
        /// rather than null, because the element now exists.
        /// </summary>
        public string TargetPlayer
        {
            // Getters return the element's text, or null when the element is absent.
            get { return (string)TryGetProperty(new PropertyPath("target-player"), null); }
            // The text is written as given, with no check that it is a valid player version.
            set { SetProperty(new PropertyPath("target-player"), value); }
        }

        /// <summary>
        /// The setter stores the bool as "True" or "False". The getter parses that text without
        /// regard to case, so "true" also reads as true, but other text such as "1" or "yes" makes
        /// Convert.ToBoolean throw FormatException.
        /// </summary>
        public bool UseNetwork
        {
            // The stored text is converted to bool; an absent element gives null, which reads as false.
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("use-network"), null)); }
            // Only a missing element reads as false. An element whose text is empty, which a null
            // written through IPropertyHolder would leave, makes the getter throw instead.
            set { SetProperty(new PropertyPath("use-network"), value); }
        }

        public bool StaticLinkRuntimeSharedLibraries
        {
            // Same conversion as UseNetwork.
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("static-link-runtime-shared-libraries"), null)); }
            set { SetProperty(new PropertyPath("static-link-runtime-shared-libraries"), value); }
        }

        /// <summary>
        /// Title, Description, Publisher, Creator and Language all share one metadata parent, so
        /// they can be set in any order and each one fills its own child.
        /// </summary>
        public string Title
        {
            // Metadata entries sit under a shared metadata element; setting one creates that
            // parent if needed and leaves sibling entries alone.
            get { return (string)TryGetProperty(new PropertyPath("metadata", "title"), null); }
            // The first metadata setter called creates the metadata element, and later ones reuse
            // it.
            set { SetProperty(new PropertyPath("metadata", "title"), value); }
        }

        /// <summary>
        /// Reading this while Title is set and Description is not gives null, because the lookup
        /// finds the metadata element but not its description child.
        /// </summary>
        public string Description
        {
            get { return (string)TryGetProperty(new PropertyPath("metadata", "description"), null); }
            set { SetProperty(new PropertyPath("metadata", "description"), value); }
        }

        public string Publisher
        {
            get { return (string)TryGetProperty(new PropertyPath("metadata", "publisher"), null); }
            set { SetProperty(new PropertyPath("metadata", "publisher"), value); }
        }

        public string Creator
        {
            get { return (string)TryGetProperty(new PropertyPath("metadata", "creator"), null); }
            set { SetProperty(new PropertyPath("metadata", "creator"), value); }
        }

        public string Language
        {
            get { return (string)TryGetProperty(new PropertyPath("metadata", "language"), null); }
            set { SetProperty(new PropertyPath("metadata", "language"), value); }
        }

        /// <summary>
        /// Each setter writes exactly one path-element text, so a second call replaces the first
        /// value rather than listing two libraries.
        /// </summary>
        public string RuntimeSharedLibraryPathElement
        {
            // Only a single path-element can be held; setting it again overwrites the same node
            // instead of adding another.
            get { return (string)TryGetProperty(new PropertyPath("runtime-shared-library-path", "path-element"), null); }
            set { SetProperty(new PropertyPath("runtime-shared-library-path", "path-element"), value); }
        }

        /// <summary>
        /// This value sits beside path-element under the same runtime-shared-library-path element,
        /// so the two together describe a single library and its URL.
        /// </summary>
        public string RuntimeSharedLibraryRslUrl
        {
            get { return (string)TryGetProperty(new PropertyPath("runtime-shared-library-path", "rsl-url"), null); }
            set { SetProperty(new PropertyPath("runtime-shared-library-path", "rsl-url"), value); }
        }

        /// <summary>
        /// The getter turns an absent element into false, which is the same value an explicit False
        /// gives, so a read cannot tell "unset" from "set to false".
        /// </summary>
        public bool Accessible
        {
            // Every bool getter under compiler converts the stored text the same way.
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "accessible"), null)); }
            set { SetProperty(new PropertyPath("compiler", "accessible"), value); }
        }

        /// <summary>
        /// Example: setting "en_US" yields compiler/locale/locale-element with that text, and
        /// reading it back returns "en_US".
        /// </summary>
        public string LocaleElement
        {
            // A three-level path; missing intermediate elements are created on set.
            get { return (string)TryGetProperty(new PropertyPath("compiler", "locale", "locale-element"), null); }
            set { SetProperty(new PropertyPath("compiler", "locale", "locale-element"), value); }
        }

        public bool AllowSourcePathOverlap
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "allow-source-path-overlap"), null)); }
            set { SetProperty(new PropertyPath("compiler", "allow-source-path-overlap"), value); }
        }

        public bool ShowActionscriptWarnings
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "show-actionscript-warnings"), null)); }
            set { SetProperty(new PropertyPath("compiler", "show-actionscript-warnings"), value); }
        }

        /// <summary>
        /// This element lives under external-library-path, which is separate from library-path
        /// below, so setting one never changes the other.
        /// </summary>
        public string ExternalLibraryPathElement
        {
            // Holds only one external library entry, as with the runtime shared library path
            // above.
            get { return (string)TryGetProperty(new PropertyPath("compiler", "external-library-path", "path-element"), null); }
            set { SetProperty(new PropertyPath("compiler", "external-library-path", "path-element"), value); }
        }

        public bool KeepGeneratedActionscript
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "keep-generated-actionscript"), null)); }
            set { SetProperty(new PropertyPath("compiler", "keep-generated-actionscript"), value); }
        }

        /// <summary>
        /// The setter writes directly into the library-path element itself, so the getter returns
        /// that element's whole text.
        /// </summary>
        public string LibraryPath
        {
            // Written as plain inner text directly under library-path, with no path-element child.
            get { return (string)TryGetProperty(new PropertyPath("compiler", "library-path"), null); }
            set { SetProperty(new PropertyPath("compiler", "library-path"), value); }
        }

        /// <summary>
        /// Setting the URI alone creates namespaces/namespace with only a uri child. The manifest
        /// is read as null until it is set as well.
        /// </summary>
        public string NamespaceUri
        {
            // Uri and manifest share one namespace element, so only one namespace mapping can be
            // expressed.
            get { return (string)TryGetProperty(new PropertyPath("compiler", "namespaces", "namespace", "uri"), null); }
            set { SetProperty(new PropertyPath("compiler", "namespaces", "namespace", "uri"), value); }
        }

        /// <summary>
        /// This shares the namespace element that NamespaceUri creates, so the two setters can be
        /// called in either order.
        /// </summary>
        public string NamespaceManifest
        {
            get { return (string)TryGetProperty(new PropertyPath("compiler", "namespaces", "namespace", "manifest"), null); }
            set { SetProperty(new PropertyPath("compiler", "namespaces", "namespace", "manifest"), value); }
        }

        /// <summary>
        /// The value is stored under compiler like the other compiler flags, and unset reads as
        /// false.
        /// </summary>
        public bool Optimize
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "optimize"), null)); }
            set { SetProperty(new PropertyPath("compiler", "optimize"), value); }
        }

        public bool ShowBindingWarnings
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "show-binding-warnings"), null)); }
            set { SetProperty(new PropertyPath("compiler", "show-binding-warnings"), value); }
        }

        public bool ShowUnusedTypeSelectorWarnings
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "show-unused-type-selector-warnings"), null)); }
            set { SetProperty(new PropertyPath("compiler", "show-unused-type-selector-warnings"), value); }
        }

        public bool Strict
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "strict"), null)); }
            set { SetProperty(new PropertyPath("compiler", "strict"), value); }
        }

        public bool As3
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "as3"), null)); }
            set { SetProperty(new PropertyPath("compiler", "as3"), value); }
        }

        public bool Es
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "es"), null)); }
            set { SetProperty(new PropertyPath("compiler", "es"), value); }
        }

        public bool VerboseStacktraces
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "verbose-stacktraces"), null)); }
            set { SetProperty(new PropertyPath("compiler", "verbose-stacktraces"), value); }
        }

        /// <summary>
        /// The fonts options share a compiler/fonts parent that the first fonts setter creates.
        /// </summary>
        public bool AdvancedAntiAliasing
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "fonts", "advanced-anti-aliasing"), null)); }
            set { SetProperty(new PropertyPath("compiler", "fonts", "advanced-anti-aliasing"), value); }
        }

        /// <summary>
        /// Example: setting 20 stores "20", and reading it back gives 20. Non-numeric or empty text
        /// makes Convert.ToInt32 throw FormatException, and digits past the int range make it throw
        /// OverflowException.
        /// </summary>
        public int MaxCachedFonts
        {
            // Int getters convert the stored string; an absent element reads as 0.
            get { return Convert.ToInt32(TryGetProperty(new PropertyPath("compiler", "fonts", "max-cached-fonts"), null)); }
            // The int is turned into text by Convert.ToString before storage, so no range check is
            // made here.
            set { SetProperty(new PropertyPath("compiler", "fonts", "max-cached-fonts"), value); }
        }

        /// <summary>
        /// Same text and int conversions as MaxCachedFonts, with 0 returned when the element is
        /// missing.
        /// </summary>
        public int MaxGlyphsPerFace
        {
            get { return Convert.ToInt32(TryGetProperty(new PropertyPath("compiler", "fonts", "max-glyphs-per-face"), null)); }
            set { SetProperty(new PropertyPath("compiler", "fonts", "max-glyphs-per-face"), value); }
        }

        /// <summary>
        /// Stored as one text value, not markup, so it cannot hold a list of manager elements.
        /// </summary>
        public string FontsManagers
        {
            // The getter returns the stored text exactly as it was set.
            get { return (string)TryGetProperty(new PropertyPath("compiler", "fonts", "managers"), null); }
            set { SetProperty(new PropertyPath("compiler", "fonts", "managers"), value); }
        }

        /// <summary>
        /// The warn-* flags all follow the same pattern: each setter writes "True" or "False" via
        /// ToString under compiler.
        /// </summary>
        public bool WarnArrayTostringChanges
        {
            // The path segment is the flag name exactly as mxmlc spells it, so a typo here yields
            // an element that the compiler reads as unknown, while this class still reads and
            // writes it normally.
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-array-tostring-changes"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-array-tostring-changes"), value); }
        }

        public bool WarnAssignmentWithinConditional
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-assignment-within-conditional"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-assignment-within-conditional"), value); }
        }

        public bool WarnBadArrayCast
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-array-cast"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-array-cast"), value); }
        }

        public bool WarnBadBoolAssignment
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-bool-assignment"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-bool-assignment"), value); }
        }

        public bool WarnBadDateCast
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-date-cast"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-date-cast"), value); }
        }

        public bool WarnBadEs3TypeMethod
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-es3-type-method"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-es3-type-method"), value); }
        }

        public bool WarnBadEs3TypeProp
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-es3-type-prop"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-es3-type-prop"), value); }
        }

        public bool WarnBadNanComparison
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-nan-comparison"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-nan-comparison"), value); }
        }

        public bool WarnBadNullAssignment
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-null-assignment"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-null-assignment"), value); }
        }

        public bool WarnBadNullComparison
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-null-comparison"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-null-comparison"), value); }
        }

        public bool WarnBadUndefinedComparison
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-bad-undefined-comparison"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-bad-undefined-comparison"), value); }
        }

        public bool WarnBooleanConstructorWithNoArgs
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-boolean-constructor-with-no-args"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-boolean-constructor-with-no-args"), value); }
        }

        public bool WarnChangesInResolve
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-changes-in-resolve"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-changes-in-resolve"), value); }
        }

        public bool WarnClassIsSealed
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-class-is-sealed"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-class-is-sealed"), value); }
        }

        public bool WarnConstNotInitialized
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-const-not-initialized"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-const-not-initialized"), value); }
        }

        public bool WarnConstructorReturnsValue
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-constructor-returns-value"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-constructor-returns-value"), value); }
        }

        public bool WarnDeprecatedEventHandlerError
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-deprecated-event-handler-error"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-deprecated-event-handler-error"), value); }
        }

        public bool WarnDeprecatedFunctionError
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-deprecated-function-error"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-deprecated-function-error"), value); }
        }

        public bool WarnDeprecatedPropertyError
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-deprecated-property-error"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-deprecated-property-error"), value); }
        }

        public bool WarnDuplicateArgumentNames
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-duplicate-argument-names"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-duplicate-argument-names"), value); }
        }

        public bool WarnDuplicateVariableDef
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-duplicate-variable-def"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-duplicate-variable-def"), value); }
        }

        public bool WarnForVarInChanges
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-for-var-in-changes"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-for-var-in-changes"), value); }
        }

        public bool WarnImportHidesClass
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-import-hides-class"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-import-hides-class"), value); }
        }

        public bool WarnInstanceOfChanges
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-instance-of-changes"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-instance-of-changes"), value); }
        }

        public bool WarnInternalError
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-internal-error"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-internal-error"), value); }
        }

        public bool WarnLevelNotSupported
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-level-not-supported"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-level-not-supported"), value); }
        }

        public bool WarnMissingNamespaceDecl
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-missing-namespace-decl"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-missing-namespace-decl"), value); }
        }

        public bool WarnNegativeUintLiteral
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-negative-uint-literal"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-negative-uint-literal"), value); }
        }

        public bool WarnNoConstructor
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-no-constructor"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-no-constructor"), value); }
        }

        public bool WarnNoExplicitSuperCallInConstructor
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-no-explicit-super-call-in-constructor"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-no-explicit-super-call-in-constructor"), value); }
        }

        public bool WarnNoTypeDecl
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-no-type-decl"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-no-type-decl"), value); }
        }

        public bool WarnNumberFromStringChanges
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-number-from-string-changes"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-number-from-string-changes"), value); }
        }

        public bool WarnScopingChangeInThis
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-scoping-change-in-this"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-scoping-change-in-this"), value); }
        }

        public bool WarnSlowTextFieldAddition
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-slow-text-field-addition"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-slow-text-field-addition"), value); }
        }

        public bool WarnUnlikelyFunctionValue
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-unlikely-function-value"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-unlikely-function-value"), value); }
        }

        public bool WarnXmlClassHasChanged
        {
            get { return Convert.ToBoolean(TryGetProperty(new PropertyPath("compiler", "warn-xml-class-has-changed"), null)); }
            set { SetProperty(new PropertyPath("compiler", "warn-xml-class-has-changed"), value); }
        }

        #region Construction

        /// <summary>
        /// A new instance holds only the root, and every property reads as null, false or 0 until
        /// it is set.
        /// </summary>
        public FlexConfigFile()
        {
            // The document starts with an empty root so that Root is never null and paths can be
            // created at once.
            mDocument = new XmlDocument();
            // Assigning InnerXml parses the markup and replaces the whole document content, which
            // leaves one empty flex-config element as DocumentElement.
            mDocument.InnerXml = "<flex-config />";
        }

        #endregion

        /// <summary>
        /// Saves this flex config file to disk
        /// </summary>
        public void SaveTo(IUrl path)
        {
            // The document is written in its current state. Elements appear only for properties
            // that were set at least once, so unset options are left out of the file.
            XmlDocumentWrapper.Save(mDocument, path);
        }

        /// <summary>
        /// This is the shared write path for every typed setter and for
        /// IPropertyHolder.SetProperty, which passes an already stripped path.
        /// </summary>
        private void SetProperty(PropertyPath path, object value)
        {
            // Setting InnerText on an XmlElement replaces all of its child nodes with one text
            // node. A path that names a parent such as compiler would therefore erase every option
            // nested under it.
            var propNode = XmlNodeWrapper.CreateSimplePath(Root, path);
            // The value is stored as text (escaped on save, never parsed as markup); null stores an
            // empty value.
            propNode.InnerText = Convert.ToString(value);
        }

        /// <summary>
        /// This is the shared read path. It returns the raw string and leaves any conversion to the
        /// caller.
        /// </summary>
        private object TryGetProperty(PropertyPath path, object defValue)
        {
            // The lookup only reads and adds no nodes, so a get on an unset property leaves the
            // document unchanged.
            XmlNode propNode = XmlNodeWrapper.LookupSimplePath(Root, path);

            // For an element that has children, InnerText joins the text of all its descendants.
            // Reading a parent path such as metadata returns the title, description and other
            // values run together.
            if( propNode != null )
                return propNode.InnerText;

            // defValue is returned only when the element is missing. An element that exists but is
            // empty gives "" instead.
            return defValue;
        }

        /// <summary>
        /// The value may be any object. It is turned into text by Convert.ToString, so a bool
        /// arrives as "True" or "False" and an int as its digits.
        /// </summary>
        void IPropertyHolder.SetProperty(PropertyPath path, object value)
        {
            // External callers must prefix paths with "prop"; the prefix is stripped before the
            // lookup.
            string prefix = path.TryGetAt(0);
            
            // The comparison is exact and case-sensitive, so "Prop" or a path with no segments is
            // rejected before anything is written.
            if( prefix != "prop" )
                throw new ArgumentException(Strings.Get(2, "SetProperty:Unsupported property path type ") + path);

            // Drops the first segment, so ("prop", "compiler", "strict") maps to compiler/strict.
            SetProperty(path.Subpath(1, path.Count-1), value);
        }

        /// <summary>
        /// Unlike the typed getters, this returns the stored string or defValue unconverted. A bool
        /// option comes back as "True" or "False", not as a bool.
        /// </summary>
        object IPropertyHolder.TryGetProperty(PropertyPath path, object defValue)
        {
            string prefix = path.TryGetAt(0);

            // The same "prop" check as the setter, so reads and writes accept the same path
            // shapes.
            if (prefix != "prop")
                throw new ArgumentException(Strings.Get(3, "TryGetProperty: Unsupported property path type ") + path);

            // After the prefix is removed, ("prop", "compiler", "fonts", "max-cached-fonts") reads
            // compiler/fonts/max-cached-fonts, the same element that MaxCachedFonts uses.
            return TryGetProperty(path.Subpath(1, path.Count - 1), defValue);
        }
    }
}
