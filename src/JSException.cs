using System;

namespace browserClient{
  /// <summary>
  /// JSException class. This special class is thrown
  /// when there's a problem in the JS side.
  /// </summary>
  internal class JSException:Exception{

	  /// <summary>
	  /// JSException's constr.
	  /// Constructs a JSException with the specified message
	  /// </summary>
	  public JSException(String msg):base(msg==null?"(null)":msg){
	  }
  }
}
