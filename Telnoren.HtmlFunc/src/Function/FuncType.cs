namespace Telnoren.HtmlFunc.Function
{
    /// <summary>
    /// The kinds of marker comments, written as &lt;!--#Kind key="value"--&gt; … &lt;!--/#Kind--&gt;
    /// or, for the page settings, as a single &lt;!--#Kind key="value" /--&gt;.
    /// </summary>
    public enum FuncType
    {
        Position,
        Html,
        HtmlBlock,
        View,
        List,
        Detail,
        Item,
        Field,
        Link,
        LinkText,
        Menu,
        Label,
        Custom,
        InnerPage,
        Title,
        Layout,
        Parent,
        HomePage,
        ShowMenu,
        MenuIndex
    }
}
