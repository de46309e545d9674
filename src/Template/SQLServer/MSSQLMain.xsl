<?xml version="1.0" encoding="utf-8"?>
<!-- Writes the stored procedures of one table as a T-SQL script, from the XML that
     SqlEngine.createXml builds: the root names the table, its schema and database; each procedure
     element holds the parameters (columns) of the procedure, and READALLFK its foreignkey; the
     primarykey elements name the keys. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" encoding="utf-8"/>

	<xsl:variable name="table" select="concat('[', /lorrario/@TableSchema, '].[', /lorrario/@Table, ']')"/>
	<xsl:variable name="nl" select="'&#10;'"/>

	<xsl:template match="/lorrario">
		<xsl:apply-templates select="procedure"/>
	</xsl:template>

	<xsl:template match="procedure">
		<xsl:variable name="proc" select="concat('[', /lorrario/@TableSchema, '].[', @name, ']')"/>
		<xsl:value-of select="concat('IF OBJECT_ID(', &quot;'&quot;, $proc, &quot;'&quot;, ', ', &quot;'P'&quot;, ') IS NOT NULL', $nl)"/>
		<xsl:value-of select="concat('&#9;DROP PROCEDURE ', $proc, $nl, 'GO', $nl, $nl)"/>
		<xsl:value-of select="concat('CREATE PROCEDURE ', $proc, $nl)"/>
		<xsl:choose>
			<xsl:when test="@type = 'INSERT'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="parameters/parameter[@IsIdentity != 'True']"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'UPDATE'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="/lorrario/primarykey | parameters/parameter"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'DELETE' or @type = 'READ'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="/lorrario/primarykey"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'READALLFK'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="foreignkey"/>
				</xsl:call-template>
			</xsl:when>
		</xsl:choose>
		<xsl:value-of select="concat('AS', $nl, 'BEGIN', $nl, '&#9;SET NOCOUNT ON', $nl)"/>
		<xsl:choose>
			<xsl:when test="@type = 'INSERT'">
				<xsl:value-of select="concat('&#9;INSERT INTO ', $table, ' (')"/>
				<xsl:for-each select="parameters/parameter[@IsIdentity != 'True']">
					<xsl:value-of select="concat('[', @name, ']')"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:value-of select="concat(')', $nl, '&#9;VALUES (')"/>
				<xsl:for-each select="parameters/parameter[@IsIdentity != 'True']">
					<xsl:value-of select="concat('@', @name)"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:value-of select="concat(')', $nl)"/>
				<xsl:if test="parameters/parameter[@IsIdentity = 'True']">
					<xsl:value-of select="concat('&#9;SELECT SCOPE_IDENTITY()', $nl)"/>
				</xsl:if>
			</xsl:when>
			<xsl:when test="@type = 'UPDATE'">
				<xsl:value-of select="concat('&#9;UPDATE ', $table, ' SET', $nl)"/>
				<xsl:for-each select="parameters/parameter">
					<xsl:value-of select="concat('&#9;&#9;[', @name, '] = @', @name)"/>
					<xsl:if test="position() != last()">,</xsl:if>
					<xsl:value-of select="$nl"/>
				</xsl:for-each>
				<xsl:call-template name="where"/>
			</xsl:when>
			<xsl:when test="@type = 'DELETE'">
				<xsl:value-of select="concat('&#9;DELETE FROM ', $table, $nl)"/>
				<xsl:call-template name="where"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:text>&#9;SELECT </xsl:text>
				<xsl:for-each select="parameters/parameter">
					<xsl:value-of select="concat('[', @name, ']')"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:if test="not(parameters/parameter)">*</xsl:if>
				<xsl:value-of select="concat(' FROM ', $table, $nl)"/>
				<xsl:if test="@type = 'READ'">
					<xsl:call-template name="where"/>
				</xsl:if>
				<xsl:if test="@type = 'READALLFK'">
					<xsl:value-of select="concat('&#9;WHERE [', foreignkey/@name, '] = @', foreignkey/@name, $nl)"/>
				</xsl:if>
			</xsl:otherwise>
		</xsl:choose>
		<xsl:value-of select="concat('END', $nl, 'GO', $nl, $nl)"/>
	</xsl:template>

	<!-- One typed parameter a line: a length for character and binary types, precision and scale
	     for decimal and numeric. -->
	<xsl:template name="declare">
		<xsl:param name="nodes"/>
		<xsl:for-each select="$nodes">
			<xsl:value-of select="concat('&#9;@', @name, ' ', @type)"/>
			<xsl:choose>
				<xsl:when test="@type = 'char' or @type = 'varchar' or @type = 'nchar' or @type = 'nvarchar' or @type = 'binary' or @type = 'varbinary'">
					<xsl:value-of select="concat('(', @length, ')')"/>
				</xsl:when>
				<xsl:when test="@type = 'decimal' or @type = 'numeric'">
					<xsl:value-of select="concat('(', @precision, ', ', @scale, ')')"/>
				</xsl:when>
			</xsl:choose>
			<xsl:if test="position() != last()">,</xsl:if>
			<xsl:value-of select="$nl"/>
		</xsl:for-each>
	</xsl:template>

	<!-- WHERE on the primary keys -->
	<xsl:template name="where">
		<xsl:text>&#9;WHERE </xsl:text>
		<xsl:for-each select="/lorrario/primarykey">
			<xsl:value-of select="concat('[', @name, '] = @', @name)"/>
			<xsl:if test="position() != last()"> AND </xsl:if>
		</xsl:for-each>
		<xsl:value-of select="$nl"/>
	</xsl:template>
</xsl:stylesheet>
