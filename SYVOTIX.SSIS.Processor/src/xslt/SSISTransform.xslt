<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns a package (2008 format, after PackagePreprocessor.PreprocessXml has made each designer
  layout real elements) into one HTML page. The extension object wi:Utils is the processor's
  Annotation class; the parameter demo holds the banner of an unlicensed copy.
-->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:DTS="www.microsoft.com/SqlServer/Dts"
    xmlns:wi="wi:Utils"
    exclude-result-prefixes="DTS wi">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>
  <xsl:param name="demo"/>
  <xsl:key name="task" match="DTS:Executable" use="DTS:Property[@DTS:Name='DTSID']"/>

  <xsl:template match="/DTS:Executable">
    <html>
      <head>
        <link rel="stylesheet" type="text/css" href="Styles/style.css" title="Style"/>
        <title><xsl:call-template name="name"/></title>
      </head>
      <body>
        <xsl:if test="$demo != ''">
          <div class="demo"><xsl:value-of select="$demo"/></div>
        </xsl:if>
        <h1>Package <xsl:call-template name="name"/></h1>
        <p class="description"><xsl:value-of select="DTS:Property[@DTS:Name='Description']"/></p>
        <xsl:call-template name="annotations"/>

        <h2>Properties</h2>
        <table>
          <tr><th>Name</th><th>Value</th></tr>
          <xsl:for-each select="DTS:Property">
            <tr><td><xsl:value-of select="@DTS:Name"/></td><td><xsl:value-of select="."/></td></tr>
          </xsl:for-each>
        </table>

        <h2>Connection Managers</h2>
        <table>
          <tr><th>Name</th><th>Type</th><th>Description</th><th>Connection String</th></tr>
          <xsl:for-each select="DTS:ConnectionManager">
            <tr>
              <td><xsl:call-template name="name"/></td>
              <td><xsl:value-of select="DTS:Property[@DTS:Name='CreationName']"/></td>
              <td><xsl:value-of select="DTS:Property[@DTS:Name='Description']"/></td>
              <td><xsl:value-of select="DTS:ObjectData/DTS:ConnectionManager/DTS:Property[@DTS:Name='ConnectionString']"/></td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Variables</h2>
        <table>
          <tr><th>Namespace</th><th>Name</th><th>Value</th></tr>
          <xsl:for-each select="//DTS:Variable">
            <tr>
              <td><xsl:value-of select="DTS:Property[@DTS:Name='Namespace']"/></td>
              <td><xsl:call-template name="name"/></td>
              <td><xsl:value-of select="DTS:VariableValue"/></td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Tasks</h2>
        <xsl:apply-templates select="DTS:Executable"/>

        <h2>Precedence Constraints</h2>
        <table>
          <tr><th>Before</th><th>After</th><th>Outcome</th></tr>
          <xsl:for-each select="//DTS:PrecedenceConstraint">
            <tr>
              <td><xsl:value-of select="key('task', DTS:Executable[@DTS:IsFrom='-1']/@IDREF)/DTS:Property[@DTS:Name='ObjectName']"/></td>
              <td><xsl:value-of select="key('task', DTS:Executable[@DTS:IsFrom='0']/@IDREF)/DTS:Property[@DTS:Name='ObjectName']"/></td>
              <td>
                <xsl:choose>
                  <xsl:when test="DTS:Property[@DTS:Name='Value'] = 0">Success</xsl:when>
                  <xsl:when test="DTS:Property[@DTS:Name='Value'] = 1">Failure</xsl:when>
                  <xsl:when test="DTS:Property[@DTS:Name='Value'] = 2">Completion</xsl:when>
                  <xsl:otherwise>Canceled</xsl:otherwise>
                </xsl:choose>
              </td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Data Flows</h2>
        <xsl:for-each select="//DTS:Executable[DTS:ObjectData/pipeline]">
          <h3><xsl:call-template name="name"/></h3>
          <table>
            <tr><th>Component</th><th>Description</th><th>Class ID</th></tr>
            <xsl:for-each select="DTS:ObjectData/pipeline/components/component">
              <tr>
                <td><xsl:value-of select="@name"/></td>
                <td><xsl:value-of select="@description"/></td>
                <td><xsl:value-of select="@componentClassID"/></td>
              </tr>
            </xsl:for-each>
          </table>
          <table>
            <tr><th>Path</th><th>From</th><th>To</th></tr>
            <xsl:for-each select="DTS:ObjectData/pipeline/paths/path">
              <tr>
                <td><xsl:value-of select="@name"/></td>
                <td><xsl:value-of select="../../components/component[outputs/output/@id = current()/@startId]/@name"/></td>
                <td><xsl:value-of select="../../components/component[inputs/input/@id = current()/@endId]/@name"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <!-- A task; a container holds its own tasks. -->
  <xsl:template match="DTS:Executable">
    <div class="task">
      <h3><xsl:call-template name="name"/></h3>
      <table>
        <tr><th>Type</th><td><xsl:value-of select="DTS:Property[@DTS:Name='CreationName']"/></td></tr>
        <tr><th>Description</th><td><xsl:value-of select="DTS:Property[@DTS:Name='Description']"/></td></tr>
      </table>
      <xsl:call-template name="annotations"/>
      <xsl:apply-templates select="DTS:Executable"/>
    </div>
  </xsl:template>

  <xsl:template name="name">
    <xsl:value-of select="DTS:Property[@DTS:Name='ObjectName']"/>
  </xsl:template>

  <!-- The text shapes of the designer layouts drawn for the current package or task; a line
       break in the text comes as <br/>. -->
  <xsl:template name="annotations">
    <xsl:variable name="id" select="string(DTS:Property[@DTS:Name='DTSID'])"/>
    <xsl:for-each select="//DTS:PackageVariable[wi:GetGuid(string(DTS:Property[@DTS:Name='ObjectName'])) = $id]//ddscontrol[@controlprogid='MSDDS.Text']">
      <div class="annotation"><xsl:value-of select="wi:ParseAnnotation(string(control/ddsxmlobjectstreaminitwrapper/@binary))" disable-output-escaping="yes"/></div>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
