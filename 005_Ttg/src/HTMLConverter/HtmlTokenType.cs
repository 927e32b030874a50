/*
 * Ten HTML token kinds, implicitly numbered from OpeningTagStart as 0 to EOF as 9.
 */
namespace HTMLConverter
{
    internal enum HtmlTokenType
    {
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,
        EqualSign,
        Name,
        Atom,
        Text,
        Comment,
        EOF
    }
}
