/*
 * Builds, in CodeDOM, a partial class paired with two interfaces, I<class>Required and
 * I<class>Optional, which the class lists as base types. The constructor creates all three
 * declarations, plus the read-only properties _req and _opt, which cast this to each interface.
 * AddMember adds get/set properties to one of the interfaces, and AddInterfaceProperty adds
 * explicit implementations to the class. ValidateAndComplete then places all three types in the
 * namespace, but only when at least one interface has a member. Nothing reaches the namespace
 * before that call.
 */
using System.CodeDom;

namespace IxroTro
{
    class OptionalRequiredInterfaceClass
    {
        /// <summary>
        /// Held only so that ValidateAndComplete can add the finished types to it.
        /// </summary>
        private CodeNamespace _nameSpace;
        private CodeTypeDeclaration _outerClass;
        private CodeTypeDeclaration _requiredInterface;
        private CodeTypeDeclaration _optionalInterface;

        public OptionalRequiredInterfaceClass(string className, CodeNamespace nameSpace, string inheritType)
        {
            _nameSpace = nameSpace;

            // Declared partial, so other source files may contribute to the same class.
            _outerClass = new CodeTypeDeclaration() { Name = className, IsClass = true, IsPartial = true };
            // For example, className "Order" yields the interfaces IOrderRequired and
            // IOrderOptional.
            _requiredInterface = new CodeTypeDeclaration() { Name = "I" + className + "Required", IsInterface = true };
            _optionalInterface = new CodeTypeDeclaration() { Name = "I" + className + "Optional", IsInterface = true };

            // A null inheritType adds no base class. When one is given, it is added before the
            // interfaces, because C# requires a base class to come first in the base list.
            if (inheritType != null)
            {
                _outerClass.BaseTypes.Add(inheritType);
            }

            _outerClass.BaseTypes.Add(_requiredInterface.Name);
            _outerClass.BaseTypes.Add(_optionalInterface.Name);

            CodeMemberProperty req = new CodeMemberProperty()
            {
                HasGet = true,
                HasSet = false,
                Name = @"_req",
                Type = new CodeTypeReference(_requiredInterface.Name),
                Attributes = MemberAttributes.Final | MemberAttributes.Public
            };
            // The getter emits a cast of this to the required interface, which gives access to the
            // members the class implements explicitly for it.
            req.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(_requiredInterface.Name, new CodeThisReferenceExpression())));
            _outerClass.Members.Add(req);
            // The true flag marks this as a documentation comment, so it is emitted as an XML doc
            // comment.
            req.Comments.Add(new CodeCommentStatement(new CodeComment("<summary>Required members</summary>", true)));

            CodeMemberProperty opt = new CodeMemberProperty()
            {
                HasGet = true,
                HasSet = false,
                Name = @"_opt",
                Type = new CodeTypeReference(_optionalInterface.Name),
                Attributes = MemberAttributes.Final | MemberAttributes.Public
            };
            opt.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(_optionalInterface.Name, new CodeThisReferenceExpression())));
            _outerClass.Members.Add(opt);
            opt.Comments.Add(new CodeCommentStatement(new CodeComment("<summary>Optional members</summary>", true)));
        }

        /// <summary>
        /// The setter does nothing. The name is fixed when the constructor builds the declaration.
        /// </summary>
        public string OptionalInterfaceName
        {
            get { return _optionalInterface.Name; }
            private set { }
        }

        public string RequiredInterfaceName
        {
            get { return _requiredInterface.Name; }
            private set { }
        }

        public string ClassName
        {
            get { return _outerClass.Name; }
            private set { }
        }

        internal void AddMember(string memberName, CodeTypeReference codeType, bool optional)
        {
            // The optional flag alone decides which interface receives the property. Both
            // interfaces get identical get/set declarations without bodies.
            if (optional)
            {
                _optionalInterface.Members.Add
                    (
                        new CodeMemberProperty()
                        {
                            HasGet = true,
                            HasSet = true,
                            Name = memberName,
                            Type = codeType,
                            Attributes = MemberAttributes.Public
                        }
                    );
            }
            else
            {
                _requiredInterface.Members.Add
                    (
                        new CodeMemberProperty()
                        {
                            HasGet = true,
                            HasSet = true,
                            Name = memberName,
                            Type = codeType,
                            Attributes = MemberAttributes.Public
                        }
                    );
            }
        }

        /// <summary>
        /// Adds an explicit implementation of propertyName for interfaceName. Its getter and setter
        /// forward to this.propertyName. In C#, that name does not resolve to the explicit
        /// implementation itself, so the generated class needs another accessible member with that
        /// name.
        /// </summary>
        internal void AddInterfaceProperty(string propertyName, string interfaceName, CodeTypeReference propertyType)
        {
            CodeMemberProperty p = new CodeMemberProperty()
            {
                Name = propertyName,
                Attributes = MemberAttributes.Private | MemberAttributes.Final,
                HasGet = true,
                HasSet = true,
                Type = propertyType,
                PrivateImplementationType = new CodeTypeReference(interfaceName)
            };
            p.GetStatements.Add(new CodeMethodReturnStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), propertyName)));
            p.SetStatements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), propertyName), new CodePropertySetValueReferenceExpression()));
            _outerClass.Members.Add(p);
        }

        /// <summary>
        /// Completes the class but only publishes it if one more more members have been declared
        /// </summary>
        internal void ValidateAndComplete()
        {
            // If neither interface has a member, nothing is added. The class, its _req and _opt
            // properties and any explicit implementations are then left out of the output.
            // Otherwise both interfaces are added, followed by the class.
            if ((_requiredInterface.Members.Count > 0) || (_optionalInterface.Members.Count > 0))
            {
                _nameSpace.Types.Add(_requiredInterface);
                _nameSpace.Types.Add(_optionalInterface);
                _nameSpace.Types.Add(_outerClass);
            }
        }
    }
}
