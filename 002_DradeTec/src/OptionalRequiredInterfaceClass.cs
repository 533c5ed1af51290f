/*
 * Builds in CodeDOM a partial class together with two interfaces, I<class>Required and
 * I<class>Optional, that the class implements. AddMember puts properties on one interface or the
 * other, and AddInterfaceProperty gives the class explicit implementations that forward to its own
 * property of the same name. None of these types reaches the namespace until ValidateAndComplete,
 * which adds all three only when at least one interface has a member.
 */
using System;
using System.CodeDom;

namespace DradeTec
{
    internal class OptionalRequiredInterfaceClass
    {
        private CodeNamespace _nameSpace;
        private CodeTypeDeclaration _outerClass;
        private CodeTypeDeclaration _requiredInterface;
        private CodeTypeDeclaration _optionalInterface;

        public OptionalRequiredInterfaceClass(string className, CodeNamespace nameSpace, string inheritType)
        {
            _nameSpace = nameSpace;
            _outerClass = new CodeTypeDeclaration()
            {
                Name = className,
                IsClass = true,
                IsPartial = true
            };
            _requiredInterface = new CodeTypeDeclaration()
            {
                Name = "I" + className + "Required",
                IsInterface = true
            };
            _optionalInterface = new CodeTypeDeclaration()
            {
                Name = "I" + className + "Optional",
                IsInterface = true
            };

            // The inherited type goes into BaseTypes ahead of the interfaces, as C# requires for a
            // base class.
            if (inheritType != null)
            {
                _outerClass.BaseTypes.Add(inheritType);
            }
            _outerClass.BaseTypes.Add(_requiredInterface.Name);
            _outerClass.BaseTypes.Add(_optionalInterface.Name);

            // _req and _opt return this cast to each interface, which gives callers a typed view
            // that reaches the explicit implementations; Final keeps them non-virtual.
            var reqProp = new CodeMemberProperty()
            {
                HasGet = true,
                HasSet = false,
                Name = "_req",
                Type = new CodeTypeReference(_requiredInterface.Name),
                Attributes = MemberAttributes.Public | MemberAttributes.Final
            };
            reqProp.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(_requiredInterface.Name, new CodeThisReferenceExpression())));
            _outerClass.Members.Add(reqProp);

            reqProp.Comments.Add(new CodeCommentStatement(new CodeComment("<summary>Required members</summary>", true)));

            var optProp = new CodeMemberProperty()
            {
                HasGet = true,
                HasSet = false,
                Name = "_opt",
                Type = new CodeTypeReference(_optionalInterface.Name),
                Attributes = MemberAttributes.Public | MemberAttributes.Final
            };
            optProp.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(_optionalInterface.Name, new CodeThisReferenceExpression())));
            _outerClass.Members.Add(optProp);

            optProp.Comments.Add(new CodeCommentStatement(new CodeComment("<summary>Optional members</summary>", true)));
        }

        public string OptionalInterfaceName { get { return _optionalInterface.Name; } private set { } }
        public string RequiredInterfaceName { get { return _requiredInterface.Name; } private set { } }

        public string ClassName { get { return _outerClass.Name; } private set { } }

        /// <summary>
        /// Each member becomes a get/set property on exactly one interface, chosen by the flag;
        /// duplicate names are not checked.
        /// </summary>
        internal void AddMember(string memberName, CodeTypeReference codeType, bool optional)
        {
            if (optional)
            {
                _optionalInterface.Members.Add(new CodeMemberProperty()
                {
                    HasGet = true,
                    HasSet = true,
                    Name = memberName,
                    Type = codeType,
                    Attributes = MemberAttributes.Public
                });
            }
            else
            {
                _requiredInterface.Members.Add(new CodeMemberProperty()
                {
                    HasGet = true,
                    HasSet = true,
                    Name = memberName,
                    Type = codeType,
                    Attributes = MemberAttributes.Public
                });
            }
        }

        internal void AddInterfaceProperty(string propertyName, string interfaceName, CodeTypeReference propertyType)
        {
            // Being private with PrivateImplementationType set, this is emitted as an explicit
            // implementation such as IOrderRequired.Id, whose getter and setter read and write
            // this.Id. The partial class must declare that property elsewhere for the output to
            // compile.
            var iprop = new CodeMemberProperty()
            {
                Name = propertyName,
                Attributes = MemberAttributes.Private | MemberAttributes.Final,
                HasGet = true,
                HasSet = true,
                Type = propertyType,
                PrivateImplementationType = new CodeTypeReference(interfaceName)
            };

            iprop.GetStatements.Add(new CodeMethodReturnStatement(
                new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), propertyName)));
            iprop.SetStatements.Add(new CodeAssignStatement(
                new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), propertyName),
                new CodePropertySetValueReferenceExpression()));

            _outerClass.Members.Add(iprop);
        }

        internal void ValidateAndComplete()
        {
            // A class with no members in either interface is left out entirely; otherwise the two
            // interfaces are added ahead of the class.
            if (_requiredInterface.Members.Count > 0 || _optionalInterface.Members.Count > 0)
            {
                _nameSpace.Types.Add(_requiredInterface);
                _nameSpace.Types.Add(_optionalInterface);
                _nameSpace.Types.Add(_outerClass);
            }
        }
    }
}
