namespace D2_Conversion
{
	using System.Xml.Serialization;

    /// <remarks/>
public class D2VersionedIdentifiable : D2Component {
    }
}
