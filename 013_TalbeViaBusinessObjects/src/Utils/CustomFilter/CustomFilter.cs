namespace TalbeVia.BusinessObjects.Utils.CustomFilter {
	
	
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.example/ContentServer/Client/Filter/CustomFilterScheme.xsd/2013-02" +
		"")]
	public enum Operations {
		Equal,
		NotEqual,
		Less,
		NotLess,
		Great,
		NotGreat,
		IsNull,
		NotIsNull,
	}
	
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.example/ContentServer/Client/Filter/CustomFilterScheme.xsd/2013-02" +
		"")]
	public enum Groups {
		
		AND,
		
		OR,
		
		None,
	}
}
