using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{

	/// <summary>
	/// 常量类
	/// </summary>
	public static class Constant
	{
		/// <summary>
		/// 扩展属性 控制显示优先级
		/// </summary>
		public const string ZIndexKey = "ZIndex";

		/// <summary>
		/// 扩展属性 存储字体更改信息
		/// </summary>
		public const string FontKey = "Font";

		/// <summary>
		/// 扩展属性 外观
		/// </summary>
		public const string AppearanceKey = "Appearance";

		/// <summary>
		/// 扩展属性 存储附值更改信息
		/// </summary>
		public const string DisplayItemKey = "DisplayItem";

		/// <summary>
		/// 扩展属性 自定义环绕
		/// </summary>
		public const string ImgDynamicLayoutKey = "ImgDynamicLayout";

		/// <summary>
		/// 线路样式
		/// </summary>
		public const string LineStylesKey = "LineStyle";

		/// <summary>
		/// 扩展属性 外形
		/// </summary>
		public const string OutlineKey = "Outline";

		/// <summary>
		/// 扩展属性 DiagramStyles
		/// </summary>
		public const string DiagramStylesKey = "DiagramStyles";


		/// <summary>
		/// 如果出现这个字符串，认为属性需要配置
		/// </summary>
		public const string ObjectDefaultShow = "未知";

		/// <summary>
		/// 图片停靠方向
		/// </summary>
		public const Dock ImgDockOrientation = Dock.Left;

		/// <summary>
		/// 姓名
		/// </summary>
		public const string PersonNameShow = "姓名";
		/// <summary>
		/// 姓名
		/// </summary>
		public const string PersonNameKey = "PersonName";

		/// <summary>
		/// 姓名
		/// </summary>
		public const string PersonNameProperty = "Name";

		/// <summary>
		/// 电话号码
		/// </summary>
		public const string PersonPhoneShow = "号码";
		/// <summary>
		/// 电话号码key
		/// </summary>
		public const string PersonPhoneKey = "PersonPhone";

		/// <summary>
		/// 要获取的电话号码属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonPhoneGetProperty = "Phone";

		/// <summary>
		/// 要获取的电话号码属性（目标集合List<ITailElement>）
		/// </summary>
		public const string PersonPhoneSetProperty = "ElementList";

		/// <summary>
		/// 职业
		/// </summary>
		public const string PersonOccupationShow = "职业";
		/// <summary>
		/// 职业
		/// </summary>
		public const string PersonOccupationKey = "PersonOccupation";

		/// <summary>
		/// 要获取的职业属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonOccupationProperty = "Occupation";

		/// <summary>
		/// 代号
		/// </summary>
		public const string PersonNicknameShow = "代号";
		/// <summary>
		/// 代号
		/// </summary>
		public const string PersonNicknameKey = "PersonNickname";

		/// <summary>
		/// 要获取的代号属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonNicknameProperty = "Nickname";

		/// <summary>
		/// 身份证
		/// </summary>
		public const string PersonIDCardShow = "身份证";
		/// <summary>
		/// 身份证
		/// </summary>
		public const string PersonIDCardKey = "PersonIDCardShow";

		/// <summary>
		/// 要获取的身份证属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonIDCardProperty = "IDCard";

		/// <summary>
		/// 邮箱
		/// </summary>
		public const string PersonEmailShow = "邮箱";
		/// <summary>
		/// 邮箱
		/// </summary>
		public const string PersonEmailKey = "PersonEmailShow";

		/// <summary>
		/// 要获取的邮箱属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonEmailGetProperty = "Email";

		/// <summary>
		/// 要获取的邮箱属性（目标集合List<ITailElement>）
		/// </summary>
		public const string PersonEmailSetProperty = "ElementList";

		/// <summary>
		/// 银行账号
		/// </summary>
		public const string PersonBankAccountShow = "银行卡号";
		/// <summary>
		/// 银行账号
		/// </summary>
		public const string PersonBankAccountKey = "PersonBankAccount";

		/// <summary>
		/// 要获取的银行账号属性（目标对象PersonTemplateModel）
		/// </summary>
		public const string PersonBankAccountGetProperty = "BankAccount";

		/// <summary>
		/// 要获取的银行账号属性（目标集合List<ITailElement>）
		/// </summary>
		public const string PersonBankAccountSetProperty = "ElementList";

		/// <summary>
		/// 文本主题内容
		/// </summary>
		public const string TextSubjectTextKey = "TextSubjectText";

		/// <summary>
		/// 文字主题
		/// </summary>
		public const string TextSubjectTextProperty = "SubjectText";


		/// <summary>
		/// 中心主题格式化常量
		/// </summary>
		public const string CenterSubject = "中心主题";

		/// <summary>
		/// 一级节点主题格式化常量
		/// </summary>
		public const string FirstSubject = "节点主题";

		/// <summary>
		/// 普通节点主题格式化常量
		/// </summary>
		public const string NormalSubject = "子主题";

		/// <summary>
		/// 自由主题格式化常量
		/// </summary>
		public const string FreedomSubject = "自由主题";

	}
}
