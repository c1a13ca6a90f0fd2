/*
 * Declares marker attributes that code-analysis tools read from metadata; none has behavior of its
 * own. AttributeUsage limits where each one may be applied, for example to parameters only or to
 * methods and parameters. The only stored data are PathReferenceAttribute.BasePath and the
 * AnonymousProperty of the action, area and controller attributes, each set once through a
 * constructor and kept behind a private setter.
 */
using System;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable InconsistentNaming

namespace WFCoreLib.Properties
{
  [MeansImplicitUse]
  public sealed class PublicAPIAttribute : Attribute
  {
    public PublicAPIAttribute()
    {
    }

    /// <summary>
    /// The comment argument is accepted and discarded; no property keeps it.
    /// </summary>
    public PublicAPIAttribute(string comment)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
  public sealed class InstantHandleAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method, Inherited = true)]
  public sealed class PureAttribute : Attribute
  {
  }

  /// <summary>
  /// Not sealed, so the area, partial-view and view attributes derive from it. Each of them
  /// declares its own AttributeUsage, which is why partial-view and view marks may also go on
  /// methods.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public class PathReferenceAttribute : Attribute
  {
    public PathReferenceAttribute()
    {
    }

    [UsedImplicitly]
    public PathReferenceAttribute([PathReference] string basePath)
    {
      BasePath = basePath;
    }

    [UsedImplicitly]
    public string BasePath { get; private set; }
  }

  #region ASP.NET MVC attributes

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcActionAttribute : Attribute
  {
    [UsedImplicitly]
    public string AnonymousProperty { get; private set; }

    public AspMvcActionAttribute()
    {
    }

    public AspMvcActionAttribute(string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcAreaAttribute : PathReferenceAttribute
  {
    [UsedImplicitly]
    public string AnonymousProperty { get; private set; }

    [UsedImplicitly]
    public AspMvcAreaAttribute()
    {
    }

    /// <summary>
    /// Only AnonymousProperty is set here. The base's parameterless constructor runs, so the
    /// inherited BasePath stays null.
    /// </summary>
    public AspMvcAreaAttribute(string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcControllerAttribute : Attribute
  {
    [UsedImplicitly]
    public string AnonymousProperty { get; private set; }

    public AspMvcControllerAttribute()
    {
    }

    public AspMvcControllerAttribute(string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcMasterAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcModelTypeAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
  {
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AspMvcSupressViewErrorAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcDisplayTemplateAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {
  }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {
  }

  #endregion

#pragma warning restore 1591

#region Razor attributes
  /// <summary>
  /// This attribute sits after the restore directive, so warning 1591 for a missing XML doc comment
  /// applies to it again.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute {}
#endregion
}
